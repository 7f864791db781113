/*
 * Draws one row of a challenge list whose progress is held in ContentIteratorPanel.ITERATOR.
 * GetViewType marks one row as the hero (type 1), which GetResourceId turns into the larger hero
 * layout. DrawCell sizes and dims rows by comparing each content's ChildId with the iterator
 * position.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Square.Picasso;

namespace BrateLin
{
    public class ChallengeCell : BaseCell
    {
       

        public ChallengeCell() : base()
        {			
            
        }

        public override void DrawCell(View aCell, Content aContent)
        {
            base.DrawCell(aCell, aContent);

            // The background image is loaded only when the inflated layout has this view.
            ImageView lImageView = aCell.FindViewById<ImageView>(Resource.Id.initiativesrowctaita_destBG);
            if (lImageView != null)
            {
                Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(aContent.Image)).Fit().CenterInside().Into(lImageView);
            }

            aCell.FindViewById<TextView>(Resource.Id.rowbase_opps_Tv).Text = aContent.Name;
            aCell.FindViewById<TextView>(Resource.Id.rowbase_opps_Tv).Typeface = ProjectMainActivity.FONT_BOLD;

            // The row at the current position gets height 187 through PixelsToDp. Later rows get a
            // half-transparent title and height 65, and earlier rows keep the layout's height.
            if (aContent.ChildId == ContentIteratorPanel.ITERATOR.Position)
            {
                aCell.LayoutParameters.Height = AndroidTools.PixelsToDp(187);
            }
            else if (aContent.ChildId > ContentIteratorPanel.ITERATOR.Position)
            {
                aCell.FindViewById<TextView>(Resource.Id.rowbase_opps_Tv).Alpha = 0.5f;
                aCell.LayoutParameters.Height = AndroidTools.PixelsToDp(65);
            }
        }

        public override int GetResourceId(int aViewType)
        {
            if(aViewType == 1)
            {
                return Resource.Layout.rowbase_ctaita_hero;
            }

            return Resource.Layout.rowbase_ctaita;
        }

        

        /// <summary>
        /// Once Position reaches Total, the last row becomes the hero: with Total 5 and Position 5,
        /// row 4 is type 1. Otherwise the row at Position is the hero, so Position 2 makes row 2
        /// type 1.
        /// </summary>
        public override int GetViewType(int aPosition)
        {
            if (ContentIteratorPanel.ITERATOR.Position >= ContentIteratorPanel.ITERATOR.Total)
            {
                if(aPosition == ContentIteratorPanel.ITERATOR.Total-1)
                {
                    return 1;
                }
                return 0;
            }


            if (aPosition == ContentIteratorPanel.ITERATOR.Position)
            {
                return 1;
            }

            return 0;
        }
    }
}
