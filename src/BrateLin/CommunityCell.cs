/*
 * Fills a community row in the rowbase_opps layout with the content's name, its release-date text
 * and its response count; every view type uses the same layout.
 */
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
    public class CommunityCell : BaseCell
    {
        public CommunityCell() : base()
        {			
        }

        public override void DrawCell(View aCell, Content aContent)
        {
            base.DrawCell(aCell, aContent);

            aCell.FindViewById<TextView>(Resource.Id.rowbase_opps_Tv).Text = aContent.Name;
            aCell.FindViewById<TextView>(Resource.Id.initiativesrowbase_dateTV).Text = aContent.DateLiteralReleased;
            // NumResponses becomes text by appending an empty string.
            aCell.FindViewById<TextView>(Resource.Id.TextViewStarCount).Text = aContent.NumResponses+"";
        }

        public override int GetResourceId(int aViewType)
        {
            return Resource.Layout.rowbase_opps;
        }
    }
}
