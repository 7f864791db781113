/*
 * Declares an activity that takes all of its behaviour from CustomWebviewPanel, adding only an
 * empty constructor.
 */
using Android.Support.V4.App;
using Android.Content;
using Android.OS;
using BrateLin;
using Newtonsoft.Json.Linq;
using BrateLin.Adapters;
using Android.Views.InputMethods;
using Android.Runtime;
using Android.Widget;
using Android.App;

namespace CydeRio.Core
{
	[Activity (Label = "myZALVALIN")]			
	public partial class MeditateJournalEntryPanel : UI.CoreV5.CustomWebviewPanel
	{
		public MeditateJournalEntryPanel ()
		{
		}
	}
}
