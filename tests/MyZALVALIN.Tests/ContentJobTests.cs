/*
 * Drives the app on the phone through content lists, search, content cards, tracks and posting,
 * and checks each outcome on the screen or by asking the backend directly. Content is seeded
 * through a separate server session. Later reads go through that session with the URL cache
 * cleared, so they see fresh server state. Screen and list checks poll until the expected state
 * appears, or fail after a timeout with the whole screen in the message. Tests that switch to a
 * comma-decimal culture restore the old culture in a finally block, so later tests run unchanged.
 */
using System.Globalization;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using CydeRio.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyZALVALIN.Tests;

// J6-J10: content lists, search, a content card, tracks and posting, run on the phone as a person would.
public class ContentJobTests : AppTest
{
	/// <summary>
	/// Polls the screen text for up to ten seconds until the text is absent. On timeout, the
	/// message holds both the text and the full screen, so a failure shows what was still drawn.
	/// </summary>
	static void Gone(string aText) =>
		Assert.True(SpinWait.SpinUntil(() => !Phone.Screen().Contains(aText), 10000), "still on screen: " + aText + "\n" + Phone.Screen());

	/// <summary>
	/// Finds the web view by selector and reads its Html through Phone.Get. If no view matches, the
	/// read fails, so callers wait for the view first wherever it may come late.
	/// </summary>
	static string Page(string aWebView) { var web = (WebView)Phone.Find(aWebView); return Phone.Get(() => web.Html); }

	// Sam shares "Share 1".."Share n" on the Share Wall, each saying "A praise report".
	static void SamShares(int aCount)
	{
		// Posts are created through a second account's server session, not the phone, so the phone
		// sees them only when its list loads from the backend.
		var sam = ServerFixture.Session("sam@example.org", "shepherd2");
		// Counts from 1, so with 51 the last post created is named Share 51. Each Call returns
		// before the next request starts, which keeps the creation order.
		for (int i = 1; i <= aCount; i++)
			ServerFixture.Call<JToken>((ok, err) => sam.api.Request(CydeRio_Api.API_CONTENT_CREATE, new Dictionary<string, string>
				{ ["content_name"] = "Share " + i, ["content_description"] = "A praise report", ["buckets"] = "ShareWall", ["actions"] = "8,10,11" }, r => ok(r)));
	}

	// Asks the backend afresh through the session.
	static T Ask<T>(CydeRio_Services aSession, Action<CydeRio_Services, Action<T>, Action<string>> aCall)
	{
		// Without clearing the cache, an earlier answer to the same request could come back, and a
		// SpinUntil poll would never see the server change.
		aSession.api.ClearUrlCache();
		var (value, error) = ServerFixture.Call<T>((ok, err) => aCall(aSession, ok, err));
		// Any error fails the test at once, even inside a polling loop.
		Assert.Null(error);
		return value;
	}

	// Reaching the end of a list loads its next page; waits (without drawing, which reaches the end again) for n items.
	static void Holds(ListView aList, int aCount) =>
		Assert.True(Phone.WaitFor(() => (aList.Adapter?.Count ?? 0) == aCount), "the list does not hold " + aCount + "\n" + Phone.Screen());

	[Fact]
	public void J6_ContentList_TabsSortsPagesAndRefreshes()
	{
		// The wall ends up holding 53 items once both pages have loaded, so two older posts
		// already sit beside the 51 new ones. A fresh first page holds 50.
		SamShares(51);
		Phone.Tap("Resources");
		See("Family Prayer Guide");
		Phone.Tap("Tracks");
		See("\"Foundations of Faith\"");
		Phone.Tap("Share Wall");
		// Dismisses the dialog the wall shows on entry, which must be closed before the list can
		// be used.
		Phone.TapDialog("Ok");
		Phone.Settle(); // the sort's first selection has loaded the list again
		// The last post appears only once the list is drawn to its end, which loads the second
		// page.
		See("Share 51");
		var list = (ListView)Phone.Find("@80");
		Holds(list, 53);
		See("Pray for my mother");
		var pull = (SwipeRefreshLayout)Phone.Find("@85");
		// Waiting until Refreshing clears means the reload has finished. Only the first page of 50
		// is left afterwards.
		Phone.Pull("@85");
		Assert.True(Phone.WaitFor(() => !pull.Refreshing));
		Holds(list, 50);

		Phone.Tap("Menu");
		Phone.Tap("Meditate");
		See("700 Club Interactive");
		See("Sermon: The Prodigal");
		// Picks an entry from the sort selector. Choosing Sermons must keep the sermon listed.
		Phone.TapItem("@75", "Sermons");
		See("Sermon: The Prodigal");
	}

	[Fact]
	public void J6_ContentList_ReturningToTheAppLoadsTheFirstPageAgain()
	{
		SamShares(51);
		Phone.Tap("Share Wall");
		Phone.TapDialog("Ok");
		Phone.Settle(); // the sort's first selection has loaded the list again
		See("Share 51"); // drawn to its end: the next page is loaded
		var list = (ListView)Phone.Find("@80");
		Holds(list, 53);
		// Leaving for the home screen and reopening resets the list to its first page, so the
		// adapter drops from 53 to 50.
		Phone.Home();
		Phone.OpenApp();
		Holds(list, 50);
	}

	[Fact]
	public void J6_ContentList_TagSortFilters_EmptyShowsNoResults_LoginOnlySortAsksToSignIn()
	{
		Phone.Tap("Resources");
		See("Family Prayer Guide");
		// Checked before any sort is picked, so the later empty message is shown to come from the
		// tag filter.
		Assert.DoesNotContain("No results", Phone.Screen());
		// A tag with no matching resource shows the empty message. Gone then waits for the earlier
		// item to leave the screen.
		Phone.TapItem("@75", "Faith");
		See("No results");
		Gone("Family Prayer Guide");
		Phone.TapItem("@75", "Family");
		See("Family Prayer Guide");
		Gone("No results");

		// A sort that needs an account, tapped while signed out, brings up the sign-in prompt.
		Phone.TapItem("@75", "Commented On");
		See("Log in");
	}

	[Fact]
	public void J6_ContentListWebview_ACommaDecimalLocaleKeepsTheScrollOffset()
	{
		// no route opens the web view list panel: the hub hosts it as it hosts a page
		var hub = BrateLin.ProjectMainActivity.PINSTANCE;
		// Starting with an id registers the panel in the hub's LocalActivityManager, so the next
		// line can fetch the same instance by that id.
		Phone.Do(() => hub.LocalActivityManager.StartActivity("ContentListWebviewPanel", new Intent(hub, typeof(CydeRio.UI.CoreV5.ContentListWebviewPanel))));
		var panel = Phone.Get(() => (CydeRio.UI.CoreV5.ContentListWebviewPanel)hub.LocalActivityManager.GetActivity("ContentListWebviewPanel"));
		Phone.Do(() => panel.SetContentView(BrateLin.Resource.Layout.ContentListWebviewPanel));
		// The key webview-list is the page-state key that is read back in the first assertion.
		Phone.Do(() => panel.SetOptions(new[] { "Project.js" }, new[] { "Project.css" }, "", new List<string> { "Resources" }, null, "webview-list", false, false, false));
		var web = Phone.Get(() => BrateLin.Utils.CastedViewWithTag<BrateLin.SwipeableWebView>(panel, 80));
		// Read on the phone's thread, where the switch happens, and put back in finally even if a
		// step throws.
		var culture = Phone.Get(() => CultureInfo.CurrentCulture);
		try
		{
			// German culture formats decimals with a comma. Culture-dependent parsing or
			// formatting of 12.5 would therefore not give 12.5.
			Phone.Do(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"));
			// The URL carries the scroll offset and last id that the panel stores in its page
			// state.
			Phone.Do(() => web.OpenUrl("cyderio_response://navigate_to_url?&url=/2/10&scrollOffset=12.5&lastId=10"));
			// Still runs under the comma culture, so the scrollToId script built from the stored
			// offset must also write 12.5 with a dot.
			Phone.Do(() => panel.SetContent(new List<Content>()));
		}
		finally { Phone.Do(() => CultureInfo.CurrentCulture = culture); }
		Assert.Equal(12.5f, Phone.Get(() => CydeRio_Services.INSTANCE.GetPageState("webview-list").LastScroll));
		Assert.Contains("scrollToId(10,12.5)", web.Scripts.Last());
	}

	[Fact]
	public void J6_ContentTagSortsFilterContent_FollowingListsFollowedEvents()
	{
		var grace = ServerFixture.Session("grace@example.org", "amazing1");
		// Creates two events and completes a different action on each, so the following sort can
		// keep one and drop the other.
		foreach (var (name, action) in new[] { ("Followed event", 3), ("Prayed event", 8) })
		{
			var made = ServerFixture.Call<JToken>((ok, err) => grace.api.Request(CydeRio_Api.API_CONTENT_CREATE, new Dictionary<string, string>
				{ ["content_name"] = name, ["buckets"] = "TracksChildren", ["actions"] = "3,8" }, r => ok(r))).value;
			// The new id comes from content.content_id in the create response, cast to int.
			ServerFixture.Call<string>((ok, err) => grace.CompleteAction(action, (int)made["content"]["content_id"], s => ok(s), e => err(e)));
		}
		SignIn("grace@example.org", "amazing1");
		See("Grace Miller");
		Phone.Do(() => CydeRio_App.INSTANCE.NavigateToUrl("/3/Content"));   // a link the server gives
		See("Hope in hard seasons");
		// Family matches nothing in this bucket, and the resource with that tag elsewhere must not
		// appear.
		Phone.TapItem("@75", "Family");
		See("No results");
		Assert.DoesNotContain("Family Prayer Guide", Phone.Screen());
		Phone.TapItem("@75", "Faith");
		Gone("No results");
		See("Hope in hard seasons");

		Phone.Do(() => CydeRio_App.INSTANCE.NavigateToUrl("/3/TracksChildren"));
		See("Prayed event");
		// The list first shows both events. This sort must leave only the one completed with
		// action 3.
		Phone.TapItem("@75", "Events I'm Following");
		See("Followed event");
		Gone("Prayed event");
	}

	[Fact]
	public void J7_Search_FindsByNameOrDescriptionPagesAndClears()
	{
		SamShares(51);
		Phone.Tap("Menu");
		Phone.Tap("Search");
		See("\"Search\"");
		Phone.Type("@70", "prodigal");
		// Enter submits the typed query.
		Phone.Enter("@70");
		See("Sermon: The Prodigal");
		Phone.Type("@70", "praise");
		Phone.Enter("@70");
		// The query matches every seeded post by its description, so the earlier match by name is
		// gone and the list holds all 51.
		See("Share 51");
		Gone("Sermon: The Prodigal");
		Holds((ListView)Phone.Find("@80"), 51);
		// The clear control removes the results and empties the input.
		Phone.Tap("@30");
		Gone("Share 51");
		Assert.Equal("", Phone.Get(() => ((EditText)Phone.Find("@70")).Text));
	}

	[Fact]
	public void J8_ContentCard_FromListHelpAbout_AutoCompletes()
	{
		Phone.Tap("Resources");
		See("Family Prayer Guide");
		Phone.Tap("Family Prayer Guide");
		See("Comments (0)");
		// The card's description is checked in the web view's HTML, not in the screen text.
		Assert.Contains("Seven evenings of prayer.", Page("#contentPanelWebView"));
		Phone.Tap("Menu");
		Phone.Tap("Help");
		// The card web view may be missing or still hold the old page for a while, so its presence
		// and its HTML are polled together.
		Assert.True(Phone.WaitFor(() => Phone.Find("#contentPanelWebView") != null && Page("#contentPanelWebView").Contains("Find content, pray, earn coins.")));
		Phone.Tap("Menu");
		Phone.Tap("About");
		See("\"Partners\"");
		Assert.Contains("Our partners", Page("#contentPanelWebView"));

		// A server session for the same account is opened up front, to check its record after the
		// phone acts.
		var grace = ServerFixture.Session("grace@example.org", "amazing1");
		SignIn("grace@example.org", "amazing1");
		See("Logout");
		Phone.Tap("Home");
		See("Morning Light");
		Phone.Tap("Morning Light");
		See("Daily Devotional");
		// Opening the card must complete action 1 of content 60 for the account without any
		// further tap. This is polled for ten seconds with fresh reads.
		Assert.True(SpinWait.SpinUntil(() => Ask<Content>(grace, (s, ok, err) => { s.GetContent(60, c => ok(c), err.Invoke); }).GetActionById(1).UserCompleted, 10000));
	}

	[Fact]
	public void J8_ContentCard_UnknownIdShowsTheError()
	{
		Phone.Tap("Menu");
		Phone.Tap("Help");
		See("Comments (0)");
		// An id the backend has no content for must bring up the not-found message.
		Phone.OpenUrl("internal://2/999");
		See("Content not found.");
	}

	// a page of server HTML (the card's fragment, Spark's activity) may read no local file nor reach other origins from its file base
	[Fact]
	public void J8_ServerHtmlPages_HaveNoFileAccess()
	{
		Phone.Tap("Resources");
		See("Family Prayer Guide");
		Phone.Tap("Family Prayer Guide");
		See("Comments (0)");
		NoFileAccess("#contentPanelWebView");
		Phone.Tap("Menu");
		Phone.Tap("ZALVALIN Spark");
		// The question web view fills in after the menu tap, so its HTML is awaited before its
		// settings are read.
		Assert.True(Phone.WaitFor(() => (Phone.Find("#webViewQuestion") as WebView)?.Html != null));
		NoFileAccess("#webViewQuestion");
	}

	static void NoFileAccess(string aWebView)
	{
		var web = (WebView)Phone.Find(aWebView);
		var s = web.Settings;
		// Reads all three file-access settings on the phone's thread as one tuple, so a failed
		// assertion shows which one is on.
		Assert.Equal((false, false, false), Phone.Get(() => (s.AllowFileAccess, s.AllowFileAccessFromFileURLs, s.AllowUniversalAccessFromFileURLs)));
	}

	[Fact]
	public void J8_ContentData_CoordinatesReadAlikeUnderACommaLocale_CampaignKeepsItsDescription()
	{
		// Numbers arrive as JSON strings, so the constructors must parse them the same way under
		// any culture.
		var content = JToken.Parse("{\"content_id\":\"50\",\"content_name\":\"Prayer walk\",\"content_lat\":\"36.85\",\"content_long\":\"-76.29\",\"distance\":\"1.5\"," +
			"\"attached_campaign\":{\"campaign_id\":\"4\",\"campaign_name\":\"Lent\",\"campaign_description\":\"Forty days of prayer\"}}");
		var list = JToken.Parse("{\"list_id\":\"7\",\"list_name\":\"Walkers\",\"list_lat\":\"36.85\",\"list_long\":\"-76.29\"}");
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// Set on the test's own thread, where the constructors below run, unlike the web view test
		// that switches it through Phone.Do.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			var walk = new Content(content);
			var walkers = new UserList(list);
			Assert.Equal((36.85, -76.29, 1.5), (walk.Lat, walk.Long, walk.Distance));
			Assert.Equal((36.85, -76.29), (walkers.Lat, walkers.Long));
			// The campaign is read from its nested object, and its description must survive.
			Assert.Equal("Forty days of prayer", walk.AttachedCampaign.Description);
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void J9_Track_StartWalkFinishAndQuit()
	{
		var grace = ServerFixture.Session("grace@example.org", "amazing1");
		SignIn("grace@example.org", "amazing1");
		See("Logout");
		StartTrack();
		See("Settings");
		// Id of the started track, used to ask the server for its position.
		int id = ContentIteratorPanel.ITERATOR.Id;
		Phone.Tap("Step 3: Church"); // beyond the current step: nothing
		See("Settings");
		// Opening the step at index at must move the server position past at. For example, after
		// Step 1 (index 0) the position must be at least 1.
		foreach (var step in new[] { "Step 1: Grace", "Step 2: Prayer", "Step 3: Church" })
		{
			Phone.Tap(step);
			See("Comments (0)");
			int at = Array.IndexOf(new[] { "Step 1: Grace", "Step 2: Prayer", "Step 3: Church" }, step);
			Assert.True(SpinWait.SpinUntil(() => Ask<ContentIterator>(grace, (s, ok, err) => s.GetIterator(id, i => ok(i), err.Invoke)).Position > at, 10000), "step " + at);
			Phone.Back();
			See("Settings");
		}
		// After all three steps, action 7 of content 20 is completed for the account.
		Assert.True(Ask<Content>(grace, (s, ok, err) => s.GetContent(20, c => ok(c), err.Invoke)).GetActionById(7).UserCompleted);

		Phone.Tap("Home");
		See("Continue FoF Three steps.");   // home's row for the track
		OpenTrack();   // the started track, from its row
		See("Step 3: Church");
		Phone.Tap("Settings");
		Phone.TapDialog("Quit Track");
		See("Today on myZALVALIN");
		// Cleared so the fetch reaches the server rather than a cached iterator. After quitting,
		// that fetch must return an error.
		grace.api.ClearUrlCache();
		Assert.NotNull(ServerFixture.Call<ContentIterator>((ok, err) => grace.GetIterator(id, i => ok(i), err.Invoke)).error);
		// With no running track left, the row opens the track's card instead of its steps.
		OpenTrack();
		See("Comments (0)");   // the track's card again, not the quit track
	}

	[Fact]
	public void J9_Track_LeftWhileItOrItsStepLoads()
	{
		SignIn("grace@example.org", "amazing1");
		See("Logout");
		StartTrack();
		Phone.Tap("Step 1: Grace");
		// Finishing a step takes longer, so this wait is 20 seconds.
		See("Day Completed!", 20000);
		Phone.Settle(); // the step is done: the answers kept are dropped
		// Both taps go in without waiting, so Home is pressed while the track reloads. The app
		// must still end on the home screen.
		TapAtOnce("Back", "Home"); // the track loads again
		See("Today on myZALVALIN");
		OpenTrack();
		See("Step 2: Prayer");
		TapAtOnce("Step 2: Prayer", "Home"); // its step
		See("Today on myZALVALIN");
		// Lets answers that arrive for screens already left finish within this test.
		Phone.Settle(); // the answers come back to the screens left
	}

	[Fact]
	public void J9_Track_QuitWithoutACompleteAction()
	{
		var sam = ServerFixture.Session("sam@example.org", "shepherd2");
		// The only action is 4, so there is no completion action. Quitting must still return home.
		ServerFixture.Call<JToken>((ok, err) => sam.api.Request(CydeRio_Api.API_CONTENT_CREATE, new Dictionary<string, string>
			{ ["content_name"] = "Quiet Week", ["content_description"] = "A week of rest", ["buckets"] = "Tracks", ["actions"] = "4" }, r => ok(r)));
		SignIn("grace@example.org", "amazing1");
		See("Logout");
		Phone.Tap("Tracks");
		See("Quiet Week");
		Phone.Tap("Quiet Week");
		See("Comments (0)");
		// Starts the track through the card's response URL directly.
		Phone.OpenUrl("cyderio_response://button_action?&action=StartIterator");
		See("Settings");
		Phone.Tap("Settings");
		Phone.TapDialog("Quit Track");
		See("Today on myZALVALIN");
	}

	[Fact]
	public void J10_PostToShareWall_PrayerAndCategories()
	{
		var grace = ServerFixture.Session("grace@example.org", "amazing1");
		SignIn("grace@example.org", "amazing1");
		See("Logout");
		Phone.Tap("Share Wall");
		Phone.TapDialog("Ok");
		Phone.Tap("Create");
		See("I'd like prayer");
		Phone.Type("Title", "Exams next week");
		// With only a title filled in, the post button stays disabled.
		See("#linearLayoutButtonPostHurdle LinearLayout (disabled)");
		Phone.Type("Description", "Please pray for calm.");
		Phone.Tap("I'd like prayer");
		Phone.Tap("Categories");
		Phone.Tap("Guidance");
		Phone.Tap("Save");
		Phone.Tap("SHARE");
		See("Prayer Wall");
		See("Comments (0)");
		// Index 0 is taken as the post just made, read fresh from the server.
		var post = Ask<List<Content>>(grace, (s, ok, err) => s.GetContentListByAuthor(0, new List<string> { "ShareWall" }, new List<string>(), 0, l => ok(l), err.Invoke))[0];
		Assert.Equal("Exams next week", post.Name);
		// Asking for prayer leaves action 8 on the post and action 11 completed for its author.
		Assert.True(post.GetActionById(8) != null && post.GetActionById(11).UserCompleted);
		Assert.Contains(post.Tags, t => t.Name == "Guidance");
	}

	[Fact]
	public void J10_GenericPost_RefusesScript_AttachesImage()
	{
		var grace = ServerFixture.Session("grace@example.org", "amazing1");
		SignIn("grace@example.org", "amazing1");
		See("Logout");
		Phone.Tap("Menu");
		Phone.Tap("Help");
		See("Comments (0)");
		Phone.OpenUrl("internal://7/Questions");
		See("Attach image");
		Phone.Type("Title", "Is doubt a sin?");
		// A script tag in the description is refused with an error dialog, and nothing is posted.
		Phone.Type("Description", "<script>alert(1)</script>");
		Phone.Tap("Post");
		See("Illegal Input");
		Phone.TapDialog("OK");

		QueuePhoto();
		// The hashtag becomes the post's doubt tag, which is checked at the end.
		Phone.Type("Description", "Asking for a friend #doubt");
		Phone.Tap("Attach image");
		Phone.TapDialog("Choose Image");
		var image = (ImageView)Phone.Find("@40");
		// The image view gets a bitmap once the chosen photo is attached.
		Assert.True(Phone.WaitFor(() => image.ImageBitmap != null));
		Phone.Tap("Post");
		See("Big Questions");
		See("files/photo_");
		var post = Ask<List<Content>>(grace, (s, ok, err) => s.GetContentListByAuthor(0, new List<string> { "Questions" }, new List<string>(), 0, l => ok(l), err.Invoke))[0];
		Assert.Contains("files/photo_", post.Image);
		Assert.Contains(post.Tags, t => t.Name == "doubt");
	}
}
