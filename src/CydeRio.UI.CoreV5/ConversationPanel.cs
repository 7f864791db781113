/*
 * A fragment that shows one content item's name as a list row and opens that item's conversation
 * screen when the row is tapped. SetContent raises onChangeSize with the stored mHeight, then
 * stores the content and builds the UI on the UI thread. SetupUI needs the view inflated by
 * OnCreateView and a non-null mContent. The navigation URL is built as "/" + the screen's numeric
 * value + "/" + the content id.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Support.V4.App;
using BrateLin;
using CydeRio.Core;
using CydeRio.Enums;
using Square.Picasso;
namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myZALVALIN")]
    public class ConversationPanel : BaseFragment, IContentPanel
    {
        public const int CONTENTNAMETEXT    = 10;
        public const int CONTENTBUTTON      = 20;

        private int mHeight;
        private Content mContent;

        // MARK: Events
        public event OnUserInput_SelectInt onChangeSize;

        // MARK: Public Methods
        protected virtual void SetupUI()
        {
            var title = View.FindViewById<TextView>(Resource.Id.conversationpanel_textview_title);
            title.Text = mContent.Name;

            var button = View.FindViewById<LinearLayout>(Resource.Id.conversationpanel_button);
            button.Click += (sender, e) =>
            {
                // The enum is cast to int so its number, not its name, goes into the path; with a
                // content Id of 42 the URL ends in "/42".
                CydeRio_App.INSTANCE.NavigateToUrl("/" + ((int)Screens.Conversation) + "/" + mContent.Id);
            };
            
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Passing false for attachToRoot returns the row unattached, leaving the container to add
        /// it.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
           return inflater.Inflate(Resource.Layout.list_row_conversation, container, false);
        }

        public void SetContent(Content aContent)
        {
            // onChangeSize fires before mContent is replaced and carries the stored mHeight, not a
            // value taken from the new content.
            if (onChangeSize != null)
            {
                onChangeSize(mHeight);
            }

            mContent = aContent;
            // mContent is assigned before the action is queued, so SetupUI reads the new content
            // when it runs on the UI thread.
            CydeRio_Tools.RunOnUIThread(() =>
            {
                SetupUI();
            });
        }

        /// <summary>
        /// Builds the same conversation URL as the row's click handler in SetupUI.
        /// </summary>
        protected virtual void OnViewTheContent(object sender, EventArgs e)
        {
            CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)Screens.Conversation + "/" + mContent.Id);
        }

        public void SetContent(Content aContent, ContentIterator aIterator)
        {
            
        }
        
        public void OnNotificationReceived(CydeRio.Core.Notification aNotification)
        {
            
        }

        public void OnReturnToApp()
        {
        }

        public void SetScrollPosition(float aScrollPosition)
        {

        }
    }
}
