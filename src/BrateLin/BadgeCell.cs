/*
 * Fills a badge row from a Badge: a grey goal background, a remote icon, a star marker, the name,
 * a horizontal progress bar and a completion check. GetResourceId returns the same badge layout
 * for every view type.
 */
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Square.Picasso;

namespace BrateLin
{
	public class BadgeCell:BaseCell
	{
		public BadgeCell ()
		{

		}

		public override void DrawCell (View aCell, CydeRio.Core.Badge aContent)
		{
			base.DrawCell (aCell, aContent);


			AndroidTools.SetDrawableBackgroundColor (aCell.FindViewById<LinearLayout> (Resource.Id.linearLayoutGoal).Background, Android.Graphics.Color.Rgb(222,222,222)); 

			ImageView imageViewIcon = aCell.FindViewById<ImageView> (Resource.Id.imageViewIcon);
			Picasso.With (MainActivity.INSTANCE.BaseContext).Load (ProjectMainActivity.GetImageUrl (aContent.Image)).Fit ().CenterInside ().Into (imageViewIcon);


			ImageView imageViewBonusIcon = aCell.FindViewById<ImageView> (Resource.Id.imageViewBonusIcon);
			imageViewBonusIcon.SetImageResource (Resource.Drawable.starblue);
			// The star shows only while EarnedParent is false. Invisible rather than Gone keeps
			// its space, so the row does not shift.
			if (! aContent.EarnedParent) {
				imageViewBonusIcon.Visibility = ViewStates.Visible;
			} else {
				imageViewBonusIcon.Visibility = ViewStates.Invisible;
			}


			aCell.FindViewById<TextView> (Resource.Id.textViewTitle).Typeface = MainActivity.FONT_SEMIBOLD;
			aCell.FindViewById<TextView> (Resource.Id.textViewTitle).Text = aContent.Name;

			// With the pivot at the left edge the bar grows rightward. ScaleX uses
			// PercentCompleted as a factor, so 0.4 draws the bar at 40% of its width.
			aCell.FindViewById<LinearLayout> (Resource.Id.linearLayoutProgress).PivotX = 0;
			aCell.FindViewById<LinearLayout> (Resource.Id.linearLayoutProgress).ScaleX = aContent.PercentCompleted;

			ImageView imageViewCheck = aCell.FindViewById<ImageView> (Resource.Id.imageViewCheck);
			if (aContent.UserCompleted) {
				imageViewCheck.Visibility = ViewStates.Visible;
			} else {
				imageViewCheck.Visibility = ViewStates.Invisible;
			}

		}
			

		public override int GetResourceId (int aViewType)
		{
			return Resource.Layout.content_badge;
		}


	}
}
