/*
 * Holds the subviews of one discussion cell, so ThreadCell looks them up once per view and reuses
 * them when the view is recycled. It derives from Java.Lang.Object because View.Tag only accepts
 * Java objects.
 */
using System;

namespace BrateLin
{
	using System;
	using CydeRio.Core;
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.OS;
	using Android.Media;
	using Android.Widget;
	using Android.Provider;
	using Android.Views;
	using Android.Text;
	using Android.Graphics;
	using Android.Util;
	using Android.Text.Style;
	using Android.Net;
	using Android.Content.Res;
	using Square.Picasso;

	class ThreadViewHolder : Java.Lang.Object
	{
		public TextView textViewComment{ get; set; }
		public TextView textViewUserName{ get; set; }


		public TextView textViewButtonText{ get; set; }

		public TextView textViewNumLikes{ get; set; }
		public TextView textViewDelete{ get; set; }
		public TextView textViewEdit{ get; set; }





		/// <summary>
		/// Reassigned on every draw, so click handlers always read the thread currently shown in
		/// the cell.
		/// </summary>
		public CHThread thread{ get; set; }
		public TextView Description{ get; set; }
		public ImageView imageViewUser{ get; set; }
		public LinearLayout linearLayoutButton{ get; set; }
		public LinearLayout linearLayoutAuthoringContainer{ get; set; }
		public LinearLayout linearLayoutHonored{ get; set; }
		public LinearLayout linearLayoutCommentContainer{ get; set; }

	}
}
