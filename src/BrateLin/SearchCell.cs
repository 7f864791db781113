/*
 * Fills a search result row with name, release-date text and response count, and shows a section
 * header above it when the content asks for one.
 */
using Android.Views;
using Android.Widget;
using CydeRio.Core;

namespace BrateLin
{
    public class SearchCell : BaseCell
    {
        public SearchCell() : base()
        {			
        }

        public override void DrawCell(View aCell, Content aContent)
        {
            base.DrawCell(aCell, aContent);

            aCell.FindViewById<TextView>(Resource.Id.rowbase_search_nameTV).Text = aContent.Name;
            aCell.FindViewById<TextView>(Resource.Id.initiativesrowbase_dateTV).Text = aContent.DateLiteralReleased;
            aCell.FindViewById<TextView>(Resource.Id.TextViewStarCount).Text = aContent.NumResponses + "";

            // With IncludeHeader set, the content needs at least one bucket. The header shows the
            // first bucket's Display text, or nothing when that is null. Otherwise the header is
            // hidden with Gone.
            if(aContent.IncludeHeader)
            {
                aCell.FindViewById<LinearLayout>(Resource.Id.rowbase_search_headerContainer).Visibility = ViewStates.Visible;
                aCell.FindViewById<TextView>(Resource.Id.rowbase_search_headerTV).Text = aContent.Buckets[0].Display ?? "";
            }
            else
            {
                aCell.FindViewById<LinearLayout>(Resource.Id.rowbase_search_headerContainer).Visibility = ViewStates.Gone;
            }
        }

        public override int GetResourceId(int aViewType)
        {
            return Resource.Layout.rowview_search;
        }
    }
}
