/*
 * Drives the running app through the phone helpers (taps, opened URLs, typed text) and asserts on
 * what the screen tree, web views and their run scripts show afterwards. Several tests first open
 * the Prayer & Meditation tab through @50, then send button actions as cyderio_response URLs built
 * by Action. The page's web view reports back through Scripts. Ask and Me read the backend a
 * second time outside the app's session, so values the app sent can be checked where they are
 * stored. Some tests point static Config locations at unreachable loopback ports so that one
 * network step fails, then check what the UI does.
 */
using System.Text;
using Android.Views.InputMethods;
using Android.Webkit;
using Newtonsoft.Json.Linq;
using CydeRio.Core;
using Xunit;

namespace MyZALVALIN.Tests;

// J25-J34: meditate, journal, radio, reminder, help, web pages, conversations, push, deep links, questions.
public class MoreJobTests : AppTest
{
	/// <summary>
	/// UTF-8 bytes, then Base64: the encoding the journal asserts look for in the page's scripts.
	/// For example, B64("Grateful today") is the argument window.newJournal must receive.
	/// </summary>
	static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
	static string Action(string aAction, string aQuery = "") => "cyderio_response://button_action?&action=" + aAction + aQuery;
	/// <summary>
	/// The null-conditional chain and the == true comparison make a missing web view or unloaded
	/// Html count as "not yet" rather than throw, so WaitFor keeps polling.
	/// </summary>
	static void SeePage(string aText) => Assert.True(Phone.WaitFor(() => (Phone.Find("#contentPanelWebView") as WebView)?.Html?.Contains(aText) == true), "no page with " + aText);
	/// <summary>
	/// Read on the phone's thread through Phone.Get. An empty list when no web view tagged 999 is
	/// found, so Contains and Any checks fail instead of throwing.
	/// </summary>
	static IList<string> Scripts() => Phone.Get(() => Phone.Find("@999") is WebView w ? w.Scripts : new List<string>());
	// a second look at the backend through the app's own services (a new CydeRio_Services becomes INSTANCE: the app's is put back)
	static T Ask<T>(Action<CydeRio_Services, Action<T>> aCall)
	{
		// The finally restores this even when ServerFixture.Call fails its 15 s wait and throws,
		// so later steps still reach the app's own services.
		var app = CydeRio_Services.INSTANCE;
		// Only the success callback reaches aCall, so a service error must be turned into a value
		// by the caller (Me passes null), or Call waits out its timeout and fails.
		try { return ServerFixture.Call<T>((ok, err) => aCall(new CydeRio_Services(new User()), ok)).value; }
		finally { CydeRio_Services.INSTANCE = app; }
	}
	/// <summary>
	/// Signs in afresh on every call, so each Me() reads the account as the backend holds it now. A
	/// failed login yields null, and the caller's next member access throws.
	/// </summary>
	static User Me() => Ask<User>((s, ok) => s.Login("grace@example.org", "amazing1", u => ok(u), e => ok(null)));

	[Fact]
	public void J25_MeditateTimer_KeepsMinutesInRange_PlaysPraysAndTracksTheEnd()
	{
		SignIn("grace@example.org", "amazing1");
		See("Grace Miller"); // the login popup is closed: its own @50 no longer lies over the tab
		Phone.Tap("@50");
		See("Prayer & Meditation");
		Phone.OpenUrl(Action("meditate_get_duration", "&type=2"));
		See("How many minutes would you like to pray for?");
		// Out-of-range entries are corrected in the field: 99 becomes 60 and 0 becomes 1, the two
		// bounds.
		Phone.Type("5", "99");
		Assert.NotNull(Phone.Find("60"));
		Phone.Type("60", "0");
		Assert.NotNull(Phone.Find("1"));
		// The field is left empty before Start, yet the assert below finds 5 minutes in the
		// player.
		Phone.Type("1", "");
		Phone.TapDialog("Start");
		// The player page inside the body overlay carries the chosen minutes as a script variable.
		Assert.Contains("var mDuration = 5;", Phone.Get(() => ((WebView)Phone.Find("#bodyOverlay").FindViewWithTag("999")).Html));

		// Both actions reach the backend. The 122 coins below count on the prayer's answer as well
		// as the end of the meditation.
		Phone.OpenUrl(Action("prayed", "&content_id=14"));
		Phone.OpenUrl(Action("meditation_end"));
		See("You've reached the end of your prayer & meditation");
		var me = CydeRio_App.INSTANCE.currentUser; // the app's own user takes both answers
		// The answers arrive asynchronously, so this waits for the app's own user to hold both
		// before the backend is asked.
		Assert.True(Phone.WaitFor(() => me.RawData["last_meditate_date"] != null && me.Coins == 122), "answers not in");
		// Me() signs in separately, so this checks the stored record and not the app's copy.
		Assert.NotNull(Me().RawData["last_meditate_date"]);
		Assert.Equal(122, Me().Coins); // 120 and the prayer's 2
		Phone.TapDialog("Yes");
		// After Yes the overlay is still there.
		Assert.NotNull(Phone.Find("#bodyOverlay"));
	}

	[Fact]
	public void J25_BackClosesThePlayerThenLeaves()
	{
		Phone.Tap("@50");
		See("Prayer & Meditation");
		Phone.OpenUrl(Action("meditate_get_duration", "&type=1"));
		Phone.TapDialog("Start");
		Assert.NotNull(Phone.Find("#bodyOverlay"));
		// The top activity is cast to ActivityGroup to reach the MeditatePanel activity hosted
		// inside it.
		var page = Phone.Get(() => ((Android.App.ActivityGroup)Phone.Top).LocalActivityManager.GetActivity("MeditatePanel"));
		Phone.Do(() => page.OnBackPressed()); // the back key, which the page's activity takes while it has the focus
		// The first back closes only the overlay; the second one below leaves the page for home.
		Assert.Null(Phone.Find("#bodyOverlay"));
		Phone.Do(() => page.OnBackPressed());
		See("Today on myZALVALIN");
	}

	[Fact]
	public void J26_Journal_NewEditAndDeleteReachThePage()
	{
		Phone.Tap("@50");
		Phone.OpenUrl("internal://12/MediationJournals");
		See("Journal Entries");
		Phone.OpenUrl(Action("new_journal"));
		See("New Journal Entry");
		Assert.True(Phone.WaitFor(() => InputMethodManager.IsKeyboardShown), "no keyboard for the new entry");
		Phone.Type("Write your entry", "Grateful today");
		Phone.Tap("Save");
		// Save hands the text to the page Base64-encoded. Joining every script run so far lets one
		// Contains search them all.
		Assert.Contains("window.newJournal('" + B64("Grateful today") + "')", string.Join("\n", Scripts()));

		// The entry travels as Base64 JSON, then percent-escaped because Base64 can contain '+',
		// '/' and '='.
		string journal = Uri.EscapeDataString(B64("{\"journal_id\":1,\"journal_description\":\"Grateful today\"}"));
		Phone.OpenUrl(Action("edit_journal", "&id=1&journal=" + journal));
		// The same action offers a dialog with Edit and Delete.
		Phone.TapDialog("Edit");
		See("Edit Journal Entry");
		// The editor is prefilled from the journal_description in the JSON.
		Assert.NotNull(Phone.Find("Grateful today"));
		Phone.Type("Write your entry", "Grateful always");
		Phone.Tap("Save");
		// The update passes the journal_id from the JSON together with the new text.
		Assert.Contains("window.updateJournal(1,'" + B64("Grateful always") + "')", string.Join("\n", Scripts()));

		Phone.OpenUrl(Action("edit_journal", "&id=1&journal=" + journal));
		Phone.TapDialog("Delete");
		See("Are you sure?");
		Phone.TapDialog("Yes");
		Assert.Contains("window.deleteJournal(1)", string.Join("\n", Scripts()));
	}

	[Fact]
	public void J27_Radio_OpensOnItsStation_HidesAndRemembersTheChosenStation()
	{
		Phone.Tap("#radioplayerview_player_rl");
		See("station=praise");
		// A station URL opened with popup=yes is stored whole as the user's radio_station.
		string country = Lang.DEFAULT_STATION_BASE + "?station=country&popup=yes";
		Phone.OpenUrl(country);
		Assert.Equal(country, Phone.Get(() => (string)CydeRio_App.INSTANCE.currentUser.AppData["radio_station"]));
		Phone.Back();
		Assert.DoesNotContain("station=", Phone.Screen());
		Phone.Tap("#radioplayerview_player_rl");
		// Reopening uses the stored station, not the praise station seen first.
		See("station=country");
	}

	[Fact]
	public void J27_Radio_ClosedWithTheApp_StopsAskingItsPage()
	{
		Phone.Tap("#radioplayerview_player_rl");
		See("station=praise");
		var radio = (WebView)Phone.Find("#radioPlayerWebView");
		Phone.Do(() => Phone.Top.Finish());   // the app's screen is closed, the radio inside it destroyed
		// Counted after Finish, so any later growth could only come from a poll still running in
		// the destroyed radio.
		int asked = Phone.Get(() => radio.Scripts.Count);
		Thread.Sleep(3000);   // past the radio's 2.5 s poll
		Assert.Equal(asked, Phone.Get(() => radio.Scripts.Count));
	}

	[Fact]
	public void J28_DailyReminder_SetsTheAlarm_NotifiesAndSurvivesAReboot()
	{
		Phone.Tap("Daily reminder");
		Phone.Tap("#relativeLayoutSetTime");
		Phone.TapDialog("07:30");
		// The 07:30 picked in the dialog is shown in 12-hour form.
		See("7:30 AM");
		Phone.Type("#editTextMessage", "Time to pray");
		Phone.Tap("Save");
		// Saving schedules exactly one alarm.
		var alarm = Assert.Single(Phone.AlarmManager.Alarms);

		// Runs the alarms due at this alarm's own trigger time; exactly one fires and posts the
		// message as a notification.
		Assert.Equal(1, Phone.RunDueAlarms(DateTimeOffset.FromUnixTimeMilliseconds(alarm.TriggerAtMillis)));
		See("Time to pray");
		Phone.OpenNotification();
		See("Today on myZALVALIN");
		Phone.Tap("Daily reminder");
		// Opening the notification starts the app again, and the reminder is still there.
		See("7:30 AM");   // the new app instance keeps the signed-out person's reminder

		// Cancelled first so that the Single after Boot proves the reboot created the alarm again,
		// not that the old one lingered.
		Phone.Do(() => Phone.AlarmManager.Cancel(Phone.AlarmManager.Alarms[0].Operation));
		Phone.Boot();
		var again = Assert.Single(Phone.AlarmManager.Alarms);
		Assert.Equal("Time to pray", again.Operation.Intent.GetStringExtra("notification_message"));
		Assert.Equal(Android.App.AlarmManager.IntervalDay, again.Operation.Intent.GetLongExtra("interval", -1)); // still daily
	}

	[Fact]
	public void J29_Help_CarouselShowsAgain_HelpAndAboutOpen()
	{
		Phone.Tap("@50");
		See("Prayer & Meditation");
		Phone.OpenUrl("cyderio_response://show_help_again");
		See("#helpfragment_image ImageView");
		Phone.Back();
		// Back closes the help carousel.
		Assert.DoesNotContain("helpfragment_image", Phone.Screen());
		Phone.Tap("Help");
		SeePage("Using myZALVALIN");
		Phone.Tap("About");
		SeePage("Our partners");
	}

	[Fact]
	public void J30_IFrame_OpensAndCloses_ExternalLinkGoesToTheBrowser()
	{
		Phone.Tap("@50");
		See("Prayer & Meditation");
		string page = Backend.Url + "files/content.png";
		Phone.OpenUrl("cyderio_response://navigate_to_iframe?&url=" + Uri.EscapeDataString(page));
		// Through navigate_to_iframe the same URL opens inside the app, and Back closes it.
		See(page);
		Phone.Back();
		Assert.DoesNotContain(page, Phone.Screen());
		Phone.OpenUrl(page);
		// Opened directly, the URL leaves the app as an external intent whose Data is the URL.
		Assert.Equal(page, Phone.ExternalIntents.Last().Data.ToString());
	}

	// what the web view asks of a page's chrome client (the stand-in runs no page, so the test asks as the web view would):
	// the fullscreen video's end, a file input's answer
	sealed class PageCallbacks : Java.Lang.Object, IValueCallback, WebChromeClient.ICustomViewCallback
	{
		/// <summary>
		/// Hidden records the fullscreen exit. Answers counts file-input replies, so one answer can
		/// be told from none or two.
		/// </summary>
		public bool Hidden; public int Answers;
		public void OnCustomViewHidden() { Hidden = true; }
		public void OnReceiveValue(Java.Lang.Object aValue) { Answers++; }
	}

	[Fact]
	public void J30_PageVideoLeavesFullscreen_FileInputIsAnsweredEvenWhenCancelled()
	{
		Phone.Tap("@50");
		See("Prayer & Meditation");
		var web = (WebView)Phone.Find("@999");
		var page = Phone.Get(() => (BrateLin.Activities.BaseActivity)BrateLin.MainActivity.INSTANCE.LocalActivityManager.GetActivity("MeditatePanel"));
		var asks = new PageCallbacks();
		// Show then hide: hiding must call OnCustomViewHidden on the callback given at show.
		Phone.Do(() => { web.WebChromeClient.OnShowCustomView(new Android.Views.View(page), asks); web.WebChromeClient.OnHideCustomView(); });
		Assert.True(asks.Hidden);
		Assert.False(Phone.Get(() => web.WebChromeClient.OnShowFileChooser(web, asks, null))); // no activity to pick with: not handled
		// A client built on the page activity can start a chooser and reports it handled.
		// Cancelling must still answer the callback exactly once.
		Assert.True(Phone.Get(() => new BrateLin.Activities.VideoEnabledWebChromeClient(page).OnShowFileChooser(web, asks, null)));
		Phone.Back(); // the person cancels the chooser
		Assert.Equal(1, asks.Answers);
	}

	[Fact]
	public void J30_APagesPhoto_UploadFailing_HidesThePagesSpinner()
	{
		Phone.Tap("@50");
		See("Prayer & Meditation");
		QueuePhoto();
		Phone.OpenUrl("cyderio_response://android_choose_image");
		// Set after the choice dialog opens and before the photo is picked, so only the upload
		// meets the unreachable port 1.
		Config.APP_API_LOCATION = "http://127.0.0.1:1/"; // the network fails
		Phone.TapDialog("Choose from Library");
		// Even on failure a script must hide the page's spinner. The message lists the scripts
		// run, for diagnosis.
		Assert.True(Phone.WaitFor(() => Scripts().Any(s => s.Contains("mPage.hideSpinner()"))), string.Join("\n", Scripts()));
	}

	[Fact]
	public void J30_ALeftPage_NoLongerHearsTheAppPauseAndResume()
	{
		Phone.Tap("@50");
		See("Prayer & Meditation");
		// Held before leaving, because Home destroys this activity.
		var page = Phone.Get(() => BrateLin.MainActivity.INSTANCE.LocalActivityManager.GetActivity("MeditatePanel"));
		Phone.Tap("Home");
		Assert.True(Phone.WaitFor(() => page.IsDestroyed));
		foreach (var e in new[] { "onAppPaused", "onAppResumed" })
		{
			// Reads the private event fields by reflection. A null field means no handlers,
			// treated as an empty list.
			var handlers = (Delegate)typeof(BrateLin.MainActivity).GetField(e, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(BrateLin.MainActivity.INSTANCE);
			// Any handler still targeting the destroyed page would keep being called on app pause
			// and resume.
			Assert.DoesNotContain(handlers?.GetInvocationList() ?? Array.Empty<Delegate>(), d => d.Target == page);
		}
	}

	[Fact]
	public void J31_Conversation_OpensTheContentsDiscussion()
	{
		// nothing in the app shows the ConversationPanel header: its button's navigation, as it is written
		Phone.Do(() => CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)CydeRio.Enums.Screens.Conversation + "/13"));
		SeePage("Pray for my mother");
		See("Add a comment");
	}

	[Fact]
	public void J32_Push_RegistersTheDevice_AndAMessageWithAUrlOffersToOpenIt()
	{
		// A second device is registered through the raw api under a separate session; Ask restores
		// the app's INSTANCE afterwards.
		var again = Ask<JToken>((s, ok) => s.api.Request(CydeRio_Api.API_USER_ADDDEVICE,
			new Dictionary<string, string> { ["device_identifier"] = "other", ["device_device_token"] = "t" }, r => ok(r)));
		Assert.Equal(2, (int)again["devices"]); // the app's device and this one
		// A push whose JSON payload has a url asks before opening it; Yes navigates to /2/13.
		Phone.Push("A new share", "{\"url\":\"/2/13\"}");
		See("View Now?");
		Phone.TapDialog("Yes");
		SeePage("Pray for my mother");
	}

	[Fact]
	public void J33_DeepLinks_LaunchInternalAndNavigateToUrl_OpenTheirScreens_BackReturns()
	{
		Phone.Reset();
		Phone.StartActivity(new Android.Content.Intent(Android.App.Application.Current, typeof(BrateLin.ProjectMainActivity)).SetData(Android.Net.Uri.Parse("myzalvalin://open?navigate=/2/10")));
		SeePage("Family Prayer Guide");
		Phone.OpenUrl("internal://2/12", "#contentPanelWebView");
		SeePage("Hope in hard seasons");
		Phone.OpenUrl("cyderio_response://navigate_to_url?&url=" + Uri.EscapeDataString("/3/Resources"), "#contentPanelWebView");
		See("Newest");
		// Each Back pops one step: Resources, then the internal page, then the deep-linked one.
		Phone.Back();
		SeePage("Hope in hard seasons");
		Phone.Back();
		SeePage("Family Prayer Guide");
	}

	[Fact]
	public void J34_Spark_LoadsARandomQuestion_TapAndShakeLoadTheNext_FailureShowsTheFallback()
	{
		Phone.Tap("ZALVALIN Spark");
		// The first question is random, so either of the two may appear.
		Assert.True(Phone.WaitForText("Forgiveness at home.", 3000) || Phone.WaitForText("Seven evenings of prayer.", 3000));
		// Records which question came first, so the next two loads can be checked in order.
		var (first, next) = Phone.Screen().Contains("Forgiveness") ? ("Forgiveness at home.", "Seven evenings of prayer.") : ("Seven evenings of prayer.", "Forgiveness at home.");
		Phone.Tap("#linearLayoutTapToLoad");
		See(next);
		Phone.Shake();
		See(first);
		// With the API root unreachable, loading shows the fixed fallback question.
		Config.APP_API_ROOT = "http://127.0.0.1:1/";
		Phone.Tap("#linearLayoutTapToLoad");
		See("What are you most thankful for in life?");
	}
}
