/*
 * Draws a user row with avatar, shortened name, score and ordinal rank, using the bold and
 * semibold fonts from ProjectMainActivity.
 */
using System;

namespace BrateLin
{
	using System;

	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Text;
	using Android.Text.Style;
	using Android.Net;
	using Android.Views;
	using Android.Widget;
	using Android.Graphics;
	using Android.Media;

	using CydeRio;
	using CydeRio.Core;
	using Square.Picasso;

	public class UserCell : BaseCell
	{
		public UserCell(){
		}

		public override void DrawCell(View aCell, CydeRio.Core.User aUser){
			base.DrawCell (aCell, aUser);

			aCell.FindViewById<TextView> (Resource.Id.cellexplore_TextView_Title).Text = aUser.Firstname + " " + aUser.Lastname;

			Picasso.With (MainActivity.INSTANCE.BaseContext).Load (ProjectMainActivity.GetImageUrl (aUser.Icon)).Fit ().CenterInside ().Into (aCell.FindViewById<ImageView> (Resource.Id.ThreadImageView));

			// The last name is cut to its first letter. First name "A" with last name "Bc" gives
			// "A B.", and "A" with an empty last name gives "A .".
			string lLastInitial = "";

			if (aUser.Lastname.Length > 0) {
				lLastInitial = aUser.Lastname.Substring (0, 1);
			} 
			aCell.FindViewById<TextView> (Resource.Id.cellexplore_TextView_Title).Text = aUser.Firstname + " " + lLastInitial + ".";
			// The score is read from the raw data and cast to a string before " pts" is appended.
			aCell.FindViewById<TextView> (Resource.Id.cellexplore_TextView_Points).Text = ((String)aUser.RawData ["score"]) + " pts";
			aCell.FindViewById<TextView> (Resource.Id.cellexplore_TextView_Rank).Text = CydeRio_App.AddOrdinal(aUser.Position);

			aCell.FindViewById<TextView> (Resource.Id.cellexplore_TextView_Rank).Typeface = ProjectMainActivity.FONT_BOLD;
			aCell.FindViewById<TextView> (Resource.Id.cellexplore_TextView_Title).Typeface = ProjectMainActivity.FONT_BOLD;
			aCell.FindViewById<TextView> (Resource.Id.cellexplore_TextView_Points).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
		}

		/// <summary>
		/// Every view type uses the same row layout.
		/// </summary>
		public override int GetResourceId(int aViewType){
			return Resource.Layout.cell_explore_user;
		}
	}
}
