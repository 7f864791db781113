/*
 * Draws a content row in the rowbase_initiatives layout: image, bold name, then either the
 * description or an animated progress bar, plus two action indicators and one tag icon. The
 * progress values come from "iterator_total" and "iterator_position" in RawData. Without a total,
 * the description is shown instead. Every view type uses the same layout.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Square.Picasso;


namespace BrateLin
{
    public class ContentCell : BaseCell
    {
        public ContentCell() : base()
        {			
            
        }

        public override void DrawCell(View aCell, Content aContent)
        {
            base.DrawCell(aCell, aContent);

            ImageView lSmallImage = aCell.FindViewById<ImageView>(Resource.Id.initiativesrowbase_smallImage);

            Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(aContent.Image)).Fit().CenterInside().Into(lSmallImage);

            TextView lTextView = aCell.FindViewById<TextView>(Resource.Id.initiativesrowbase_nameTV);
            TextView lDescriptionView = aCell.FindViewById<TextView>(Resource.Id.initiativesrowbase_descriptionTV);

            lTextView.Typeface = ProjectMainActivity.FONT_BOLD;
            lDescriptionView.Typeface = ProjectMainActivity.FONT_REGULAR;

            lTextView.Text = aContent.Name;
            lDescriptionView.Text = aContent.SocialDescription;


            // -1 marks "no iterator data"; both stay -1 unless RawData has a non-null total.
            float lCounterSpot = -1;
            float lCounterTotal = -1;

            if (aContent.RawData["iterator_total"] != null)
            {
                // Both values are parsed as floats from their string form, so when a total is
                // present the position must be present and numeric as well.
                lCounterTotal = float.Parse(aContent.RawData["iterator_total"]?.ToString());
                lCounterSpot = float.Parse(aContent.RawData["iterator_position"]?.ToString());
            }

            if (lCounterSpot != -1)
            {
                aCell.FindViewById<TextView>(Resource.Id.initiativesrowbase_descriptionTV).Visibility = ViewStates.Gone;
                aCell.FindViewById<LinearLayout>(Resource.Id.initiativesrowbase_container).Visibility = ViewStates.Visible;
#pragma warning disable CS0618 // Type or member is obsolete
                AndroidTools.SetDrawableBackgroundColor(aCell.FindViewById<LinearLayout>(Resource.Id.initiativesrowbase_container).Background, Android.Graphics.Color.Rgb(100, 100, 100));
#pragma warning restore CS0618 // Type or member is obsolete

                // A position of 0 is raised to 0.1 so the bar still shows a sliver: with total 10
                // the scale becomes 0.01 instead of 0, while position 3 of 10 gives 0.3.
                if (lCounterSpot == 0)
                {
                    lCounterSpot = 0.1f;
                }
                float lPercentage = (lCounterSpot + 0) / lCounterTotal;
                // Pivot at the left edge makes the scaleX animation grow the bar from the left,
                // from 0 to the fraction over 500 ms.
                aCell.FindViewById<LinearLayout>(Resource.Id.initiativesrowbase_container_progress).PivotX = 0;
                aCell.FindViewById<LinearLayout>(Resource.Id.initiativesrowbase_container_progress).PivotY = 0;
                Android.Animation.ObjectAnimator lAnimation = Android.Animation.ObjectAnimator.OfFloat(aCell.FindViewById<LinearLayout>(Resource.Id.initiativesrowbase_container_progress), "scaleX", new float[] {0, lPercentage});
                lAnimation.SetDuration(500);
                lAnimation.Start();
            }
            else
            {
                aCell.FindViewById<TextView>(Resource.Id.initiativesrowbase_descriptionTV).Visibility = ViewStates.Visible;
                aCell.FindViewById<LinearLayout>(Resource.Id.initiativesrowbase_container).Visibility = ViewStates.Gone;
            }


            // Both indicators are hidden first so only this content's completed actions turn them
            // on. A completed action of type 1 or 7 shows the live indicator, and type 2 shows the
            // new indicator.
            aCell.FindViewById<ImageView>(Resource.Id.initiativesrowbase_liveIndicator).Visibility = ViewStates.Gone;
            aCell.FindViewById<ImageView>(Resource.Id.initiativesrowbase_newIndicator).Visibility = ViewStates.Gone;
                    
            for(int k=0; k < aContent.Actions.Count; ++k)
            {
                if(aContent.Actions[k].ActionType == 1 && aContent.Actions[k].UserCompleted)
                {
                    aCell.FindViewById<ImageView>(Resource.Id.initiativesrowbase_liveIndicator).Visibility = ViewStates.Visible;
                }
                if(aContent.Actions[k].ActionType == 2 && aContent.Actions[k].UserCompleted)
                {
                    aCell.FindViewById<ImageView>(Resource.Id.initiativesrowbase_newIndicator).Visibility = ViewStates.Visible;
                }
                if(aContent.Actions[k].ActionType == 7 && aContent.Actions[k].UserCompleted)
                {
                    aCell.FindViewById<ImageView>(Resource.Id.initiativesrowbase_liveIndicator).Visibility = ViewStates.Visible;
                }
            }

            ImageView lTagView = aCell.FindViewById<ImageView>(Resource.Id.initiativesrowbase_tagIcon);
            // Invisible keeps the icon's space in the layout. The first tag with a non-empty Image
            // is loaded into it and shown, and later tags are ignored.
            lTagView.Visibility = ViewStates.Invisible;


            for(int i=0; i < aContent.Tags.Count; ++i)
            {
		        if(aContent.Tags[i].Image != "")
                {
                    lTagView.Visibility = ViewStates.Visible;
                    Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(aContent.Tags[i].Image)).Fit().CenterInside().Into(lTagView);
			
                    break;
                }
            }
        }

        public override int GetResourceId(int aViewType)
        {
            return Resource.Layout.rowbase_initiatives;
        }
    }
}
