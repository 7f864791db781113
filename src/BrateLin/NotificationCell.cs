using Android.Graphics;
using Android.Media;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Square.Picasso;

namespace BrateLin
{
	public class NotificationCell:BaseCell
	{
		public NotificationCell ()
		{

		}

		public override void DrawCell (View aCell, CydeRio.Core.Notification aContent)
		{

			ImageView imageViewUnread = aCell.FindViewById<ImageView> (Resource.Id.imageView4);
			if (aContent.IsViewed) {
				imageViewUnread.Visibility = ViewStates.Gone;
			} else {
				imageViewUnread.Visibility = ViewStates.Visible;
			}

			aCell.FindViewById<TextView> (Resource.Id.textView10).Typeface = MainActivity.FONT_SEMIBOLD;
			aCell.FindViewById<TextView> (Resource.Id.textView10).Text = aContent.Title;
			aCell.FindViewById<TextView> (Resource.Id.textView9).Text = aContent.Date;

		}

		public override int GetResourceId (int aViewType)
		{
			return Resource.Layout.content_notification;
		}
	}
}
