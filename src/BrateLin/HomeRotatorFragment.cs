/*
 * Fragment showing one content item as a card with its image, title, and either its social
 * description or an animated progress bar. SetContent and OnCreateView can arrive in either order,
 * and whichever comes second, finding both the content and the view, calls SetupUI. Tapping the
 * view hands the current content to the selection callback. On attach and detach the fragment
 * clears its child fragment manager through JNI.
 */
using System;

namespace BrateLin
{
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.OS;
	using Android.Support.V4.App;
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
	using CydeRio.Core;
	using Square.Picasso;
	using System.Reflection;

	public class HomeRotatorFragment : Android.Support.V4.App.Fragment, CydeRio.Core.IContentFragment {
		protected View mView;
		protected Content mContent;
		protected OnUserInput_SelectContent mOnSelectContent;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
		}



		public override void OnAttach(Android.App.Activity activity)
		{
			base.OnAttach(activity);

			InitChildFragmentManagerState();
		}

		private void InitChildFragmentManagerState()
		{
			try
			{
				// Uses JNI to find the Java field mChildFragmentManager on the support Fragment
				// class and sets it to null for this instance. Any exception from the reflection
				// lookup is caught and ignored, leaving the field as it was.
				var childFragmentManagerField = Android.Runtime.JNIEnv.GetFieldID((IntPtr)typeof(Android.Support.V4.App.Fragment).GetProperty("class_ref", BindingFlags.NonPublic | BindingFlags.Static).GetValue(this),
					"mChildFragmentManager", "Landroid/support/v4/app/FragmentManagerImpl;");
				Android.Runtime.JNIEnv.SetField(this.Handle, childFragmentManagerField, System.IntPtr.Zero);
			}
			catch (System.Exception e)
			{
			}
		}

		



		public override void OnDetach(){
			base.OnDetach ();
			InitChildFragmentManagerState();
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			mView = inflater.Inflate(Resource.Layout.cell_explore_all_3DMode_PERSIST, container, false);

			// Reads mContent at tap time, not when the handler is wired, so content set later is
			// the one reported. Nothing happens without a callback.
			mView.Click += (object sender, EventArgs e) => {
				if (mOnSelectContent != null) {
					mOnSelectContent(mContent);
				}
			};


			if (mContent != null) {
				SetupUI ();
			}

			return mView;

		}

		public void SetupUI(){
			Picasso.With (MainActivity.INSTANCE.BaseContext).Load (ProjectMainActivity.GetImageUrl (mContent.Image)).Fit ().CenterInside ().Into (mView.FindViewById<ImageView> (Resource.Id.cellrotate_ImageView));

			mView.FindViewById<TextView> (Resource.Id.cellrotate_TextView_Title).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
			mView.FindViewById<TextView> (Resource.Id.cellrotate_TextView_Body).Typeface = ProjectMainActivity.FONT_REGULAR;


			mView.FindViewById<TextView> (Resource.Id.cellrotate_TextView_Title).Text = mContent.Name;
			mView.FindViewById<TextView> (Resource.Id.cellrotate_TextView_Body).Text = mContent.SocialDescription;

			float lIteratorPosition = -1;
			float lIteratorTotal = -1;

			// Both counters are parsed only when a position exists, and float.Parse throws on the
			// empty string used for a null total. Without a position both stay at -1 and the plain
			// description is shown.
			if (mContent.RawData ["iterator_position"] != null) {
				lIteratorTotal = float.Parse (mContent.RawData ["iterator_total"]?.ToString () ?? "");
				lIteratorPosition = float.Parse (mContent.RawData ["iterator_position"]?.ToString () ?? "");
			}
			if (lIteratorPosition != -1) {




				mView.FindViewById<TextView> (Resource.Id.cellrotate_TextView_Body).Visibility = ViewStates.Gone;
				mView.FindViewById<LinearLayout> (Resource.Id.cellrotate_LinearLayout_Progress).Visibility = ViewStates.Visible;


				// A zero position becomes 0.1 so the bar still shows a sliver: with a total of 10
				// it scales to 0.01.
				if (lIteratorPosition == 0) {
					lIteratorPosition = 0.1f;
				}
				// animate this


				float lDecimal = (lIteratorPosition + 0) / lIteratorTotal;


				// The pivot sits at the left edge so the bar grows rightward. Example: position 3
				// of 12 animates scaleX from 0 to 0.25 over 500 ms.
				mView.FindViewById<LinearLayout> (Resource.Id.cellrotate_LinearLayout_ProgressContainer).PivotX = 0f;
				mView.FindViewById<LinearLayout> (Resource.Id.cellrotate_LinearLayout_ProgressContainer).PivotY = 0f;

				var progressGrow = Android.Animation.ObjectAnimator.OfFloat (mView.FindViewById<LinearLayout> (Resource.Id.cellrotate_LinearLayout_ProgressContainer), "scaleX", 0, lDecimal);
				progressGrow.SetDuration (500);
				progressGrow.Start ();

				AndroidTools.SetDrawableBackgroundColor (mView.FindViewById<LinearLayout> (Resource.Id.cellrotate_LinearLayout_Progress).Background, Android.Graphics.Color.Rgb (100, 100, 100));
			} else {
				mView.FindViewById<TextView> (Resource.Id.cellrotate_TextView_Body).Visibility = ViewStates.Visible;
				mView.FindViewById<LinearLayout> (Resource.Id.cellrotate_LinearLayout_Progress).Visibility = ViewStates.Gone;
			}


		}

		public void SetContent(Content aResource, OnUserInput_SelectContent aOnSelectContent){
			mContent = aResource;
			mOnSelectContent = aOnSelectContent;

			// Before OnCreateView there is no view yet, and OnCreateView calls SetupUI itself once
			// it finds the content.
			if (mView != null) {
				SetupUI ();
			}
		}

		public Content GetResource(){
			return mContent;
		}
	}
}
