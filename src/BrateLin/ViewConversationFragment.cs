/*
 * Shows a single content item as a simple panel whose tap opens that item's card page.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using CydeRio.Core;

namespace BrateLin
{
    public class ViewConversationFragment : BaseFragment, IContentPanelSimple
    {
       

        protected Content mContent;

        public event OnUserInput_SelectInt onChangeSize;

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.view_simplepanel, container, false);
        }

        /// <summary>
        /// Needs the view from OnCreateView, since it writes into View directly. The tap navigates
        /// to "/" + the number of PageTypes.CARD + "/" + the content's Id.
        /// </summary>
        public void SetContent(Content aContent)
        {
            mContent = aContent;

            View.FindViewById<TextView>(Resource.Id.simplecell_oppTv).Text = aContent.Name;

            View.FindViewById<LinearLayout>(Resource.Id.simplecell_cellContainer).Click += (sender, e) =>
            {
                CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)PageTypes.CARD + "/" + aContent.Id);
            };

           
        }


        /// <summary>
        /// This overload does nothing, and the iterator is ignored.
        /// </summary>
        public void SetContent(Content aContent, ContentIterator aIterator)
        {
         
        }

        public void OnReturnToApp()
        {

        }

        public void OnNotificationReceived(Notification aNotification)
        {

        }
    }
}
