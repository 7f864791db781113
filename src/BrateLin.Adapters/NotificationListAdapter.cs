/*
 * Shows a list of notifications, each row drawn by a BaseCell. GetView tags the row and its inner
 * LinearLayout with the position and routes taps to notificationSelected, which raises
 * NotificationSelected with the tapped item. MarkAllNotificationsAsRead flips every unviewed
 * notification to viewed, reports each one through the app singleton, refreshes the rows and
 * zeroes the current user's notification count.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Square.Picasso;
using System;
using System.Collections.Generic;
using Notification = CydeRio.Core.Notification;

namespace BrateLin.Adapters
{
    public class NotificationListAdapter : BaseAdapter<Notification>
	{
        public delegate void NotificationSelectedHandler(Notification selectedNotification);
        public event NotificationSelectedHandler NotificationSelected;


        /// <summary>
        /// Used only for its LayoutInflater when a row has to be created.
        /// </summary>
        private Activity mParentActivity;
        private List<Notification> mNotifications;
        protected BaseCell mOnSetupCell;

        public NotificationListAdapter(Activity parentActivity, List<Notification> notifications, BaseCell aBaseCell)  
		{ 
            mParentActivity = parentActivity;
            mNotifications = notifications;
            mOnSetupCell = aBaseCell;
        }

		public override int Count
		{
			get { return mNotifications.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

        public override Notification this[int position]
        {
            get { return mNotifications[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
		{
            var notification = mNotifications[position];
            
			View view = convertView;
            if (view == null)
            {
                // GetItemViewType is not overridden here, so BaseAdapter's default of 0 applies
                // and every row uses the layout returned by GetResourceId(0).
                view = mParentActivity.LayoutInflater.Inflate(mOnSetupCell.GetResourceId(this.GetItemViewType(position)), parent, false);
            }


            view.Tag = position;
            // Every layout from the BaseCell must contain a LinearLayout with this id, since LL is
            // dereferenced directly.
            LinearLayout LL = view.FindViewById<LinearLayout>(Resource.Id.veryBasicLL);
            LL.Tag = position;
            // The handler is removed before it is added so a recycled row fires once per tap.
            LL.Click -= notificationSelected; LL.Click += notificationSelected;
            mOnSetupCell.DrawCell(view, notification);
			return view;
		}

        void notificationSelected(object sender, EventArgs e)
        {
            if (NotificationSelected != null)
            {
                // Recovers the index stored in GetView; a tag of 2 selects mNotifications[2].
                var notificationIndex = int.Parse(((View)sender).Tag.ToString());
                NotificationSelected(mNotifications[notificationIndex]);
            }
        }

        /// <summary>
        /// Only unviewed notifications trigger Notification_MarkAsRead. For example, if 2 of 5 are
        /// unviewed, there are 2 calls, and a second run makes none.
        /// </summary>
        public void MarkAllNotificationsAsRead()
        {
            for (int i = 0; i < mNotifications.Count; i++)
            {
                Notification n = mNotifications[i];
                if (!n.IsViewed)
                {
                    mNotifications[i].IsViewed = true;
                    CydeRio_App.INSTANCE.Notification_MarkAsRead(mNotifications[i]);
                }
            }
            // Redraws the rows so the cells can reflect the new IsViewed values.
            NotifyDataSetChanged();

            // The user's count is zeroed both on the field and through UpdateNotifications(0),
            // even when nothing was unviewed.
            CydeRio_App.INSTANCE.currentUser.Notifications = 0;
            CydeRio_App.INSTANCE.currentUser.UpdateNotifications(0);

        }
	}
}
