namespace CydeRio_Core
{
    /// <summary>The CydeRio_Core library's resource class; the app build gives it the app's resource ids.</summary>
    public class Resource : BrateLin.Resource
    {
    }
}
