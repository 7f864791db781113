/*
 * An empty class with only a parameterless constructor and no state.
 */
namespace CydeRio.UI.CoreV5
{
    public class ContentGridPanel
    {
        public ContentGridPanel()
        {
        }
    }
}
