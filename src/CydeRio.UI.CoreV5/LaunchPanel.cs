/*
 * Empty class with only a parameterless constructor; it holds no state and has no behaviour.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Webkit;
using Android.Graphics;
using CydeRio;
using CydeRio.Core;
using Android.Widget;
using BrateLin.Activities;

namespace CydeRio.UI.CoreV5
{
	public class LaunchPanel
	{
		public LaunchPanel ()
		{
		}
	}
}
