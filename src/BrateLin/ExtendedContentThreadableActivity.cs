/*
 * When a comment is added, marks the content's discuss action complete if the content has that
 * action and the user is logged in and has not completed it yet. The base comment handling runs
 * afterwards.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Graphics;
using Uri = Android.Net.Uri;
using Square.Picasso;
using CydeRio.Core;
using CydeRio.UI.CoreV5;

namespace BrateLin
{
	[Activity (Label = "")]			
	public class ExtendedContentThreadableActivity : ThreadableListPanel
	{

		protected override void OnCommentAdded (CHThread aThread)
		{
			if (mContent.ContainsActionId (Custom_App.ACTION_DISCUSS)) {

				UserAction action = mContent.GetActionById (Custom_App.ACTION_DISCUSS);
				if (!action.UserCompleted && CydeRio_App.INSTANCE.currentUser.IsLoggedIn ()) {
					action.Complete (mContent.Id, false);
				}
			}

			base.OnCommentAdded (aThread);
		}
	}
}
