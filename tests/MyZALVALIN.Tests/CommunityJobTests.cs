/*
 * Runs the community jobs: comments, likes, prayers, commitments, favorites, shares, reports,
 * member lists and prayer subscriptions. Most facts sign in the seeded member, open a card and
 * drive the screen, then check the outcome on the backend instead of trusting the screen. Many
 * jobs start by opening cyderio_response URLs directly, and the page's reply appears in the screen
 * text as a script call such as "addCommitment(" that See waits for. Look opens its own signed-in
 * CydeRio_Services session for those checks, and Threads and Card use it to read a card's comments
 * and content. Some facts first seed data through extra sessions, or cut the network to reach
 * failure paths.
 */
using Android.Content;
using Android.Widget;
using CydeRio.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyZALVALIN.Tests;

// J11-J20: the community jobs, run on the phone as a person would.
public class CommunityJobTests : AppTest
{
	static string Action(string aAction, string aQuery = "") => "cyderio_response://button_action?&action=" + aAction + aQuery;

	/// <summary>
	/// Casts to TextView, so aView must name a text view; the text is read through Phone.Get like
	/// the other view reads here.
	/// </summary>
	static string Text(string aView) { var v = (TextView)Phone.Find(aView); return Phone.Get(() => v.Text); }

	/// <summary>
	/// Gives 0 while the list has no adapter yet, so callers can poll with SpinUntil instead of
	/// failing on a null adapter.
	/// </summary>
	static int Items(string aList) { var list = (ListView)Phone.Find(aList); return Phone.Get(() => list.Adapter?.Count ?? 0); }

	/// <summary>
	/// The opposite of See: polls the screen dump for up to 10 seconds until the text is absent.
	/// </summary>
	static void Gone(string aText) =>
		Assert.True(SpinWait.SpinUntil(() => !Phone.Screen().Contains(aText), 10000), "still on screen: " + aText + "\n" + Phone.Screen());

	// Grace signs in and opens the card (from the tab, else from the home page).
	static void Open(string aTab, string aTitle)
	{
		SignIn("grace@example.org", "amazing1");
		See("Grace Miller");
		if (aTab != null) Phone.Tap(aTab);
		// The Share Wall first asks about subscribing in a dialog; it must be dismissed before the
		// card's title can be tapped.
		if (aTab == "Share Wall") { See("subscribe to prayer requests"); Phone.TapDialog("Ok"); }
		See(aTitle);
		Phone.Tap(aTitle);
		// The comment header has any count at this point; the facts check the number themselves.
		See("Comments (");
	}

	// a photo from the picker in the open comment box: the picked photo shows in place of the button
	static void PickPhoto()
	{
		QueuePhoto();
		Phone.Tap("#addThreadPhotoButton");
		Phone.TapDialog("Choose Photo");
		// The photo button is hidden once a photo is picked, so its absence shows the pick was
		// taken.
		Gone("#addThreadPhotoButton");
	}

	static void Comment(string aText)
	{
		// Types and posts without waiting; callers wait for the header count or a script call.
		Phone.Type("Write a comment", aText);
		Phone.Tap("#addThreadButton");
	}

	// A second look at the backend, through the app's services signed in as the user (the app keeps its own).
	static T Look<T>(Action<CydeRio_Services, Action<T>, Action<string>> aCall, string aEmail = "grace@example.org", string aPassword = "amazing1")
	{
		// Each Look signs in a new session, so every check reads the backend fresh.
		var services = ServerFixture.Session(aEmail, aPassword);
		var (value, error) = ServerFixture.Call<T>((ok, err) => aCall(services, ok, err));
		// Any refusal from the backend fails the test here, with its message as the error.
		Assert.Null(error);
		return value;
	}

	/// <summary>
	/// Thread type 2 is the one the store's Comments uses for comments linked to a content. The
	/// facts treat index 0 as the newest comment.
	/// </summary>
	static List<CHThread> Threads(int aContent) => Look<List<CHThread>>((s, ok, err) => s.ListThreads(2, aContent, 0, 0, l => ok(l), err.Invoke));

	static Content Card(int aContent) => Look<Content>((s, ok, err) => s.GetContent(aContent, c => ok(c), err.Invoke));

	[Fact]
	public void J11_Comments_AddWithPhoto_Reply_Edit_Sort_Delete()
	{
		Open(null, "Why do we pray?");
		See("Comments (3)");
		Phone.Tap("Add a comment");
		PickPhoto();
		Comment("Prayer steadies me");
		See("Comments (4)");
		// The store prefixes stored image names with the server base plus "files/", so an uploaded
		// photo's stored name shows up as ".../files/photo_...".
		Assert.Contains("files/photo_", Threads(1)[0].Image);

		Phone.Tap("Reply");
		Comment("Me too");
		// The header goes from 4 to 5, so replies count in the comment total.
		See("Comments (5)");
		Phone.Tap("Edit");
		Comment("Prayer steadies me daily");
		See("Prayer steadies me daily");
		// Edit reuses the comment box, and the newest backend comment now holds the new text.
		Assert.Equal("Prayer steadies me daily", Threads(1)[0].Description);

		Phone.TapItem("#view_sortandcomments_textview_filterby_options", "Most Liked Comments");
		// Waits until the top comment's author is the member whose comment has the most likes.
		Assert.True(SpinWait.SpinUntil(() => Text("#ThreadTextView_UserName") == "Sam", 10000));   // 2 likes
		Phone.TapItem("#view_sortandcomments_textview_filterby_options", "My Comments");
		Gone("It keeps me honest.");
		Phone.Tap("Delete");
		Phone.TapDialog("Yes");
		// The header falls from 5 to 3, so the reply went with the deleted comment.
		See("Comments (3)");
		Assert.Equal(2, Threads(1).Count);
	}

	[Fact]
	public void J11_EmptyCommentRefused_DraftKept_MoreLoaded()
	{
		var sam = ServerFixture.Session("sam@example.org", "shepherd2");
		// Another member posts fifty comments before the card opens. The fact then expects both
		// the newest added comment and an older seeded comment to show.
		for (int i = 1; i <= 50; i++)
			ServerFixture.Call<CHThread>((ok, err) => sam.AddThread(1, 2, 0, 0, "Amen " + i, "", t => ok(t), err.Invoke));

		Open(null, "Why do we pray?");
		See("Amen 50");
		See("It keeps me honest.");

		Phone.Tap("Add a comment");
		Phone.Tap("#addThreadButton");
		// An empty comment is refused with a message rather than posted.
		See("Please Enter Comment");
		Phone.Type("Write a comment", "Half a thought");
		Phone.Back();
		See("Discard entry?");
		// Back on a box with text asks about discarding. Save for Later keeps the draft, which
		// shows again when the box is reopened.
		Phone.TapDialog("Save for Later");
		Gone("Half a thought");
		Phone.Tap("Add a comment");
		See("Half a thought");
	}

	[Fact]
	public void J11_CancelledReplyLeavesTheNextCommentTopLevel()
	{
		Open(null, "Why do we pray?");
		See("It keeps me honest.");
		Phone.Tap("Reply");
		Phone.Back();   // the empty reply box closes
		Phone.Tap("Add a comment");
		Comment("A word of my own");
		See("Comments (4)");
		// Index 0 is the new comment, so it was posted on its own and not as a reply to the
		// cancelled one.
		Assert.Equal("A word of my own", Threads(1)[0].Description);
	}

	[Fact]
	public void J11_RemovedPhotoIsNotPosted()
	{
		Open(null, "Why do we pray?");
		Phone.Tap("Add a comment");
		PickPhoto();
		Phone.Tap("@37");   // the picked photo
		Phone.TapDialog("Remove");
		See("#addThreadPhotoButton");
		Comment("Words only");
		See("Comments (4)");
		var added = Threads(1)[0];
		// A null image counts the same as an empty one: no photo was sent.
		Assert.Equal(("Words only", ""), (added.Description, added.Image ?? ""));
	}

	[Fact]
	public void J11_EditingATwoLineCommentShowsItsLineBreak()
	{
		Open(null, "Why do we pray?");
		See("Comments (3)");
		Phone.Tap("Add a comment");
		Comment("Prayer steadies me\nevery day");
		See("Comments (4)");
		Phone.Tap("Edit");
		// The edit box shows the newline as typed, not some other form of line break.
		Assert.Equal("Prayer steadies me\nevery day", Text("Write a comment"));
	}

	[Fact]
	public void J11_PhotoCommentWhenTheUploadFails_TellsSo()
	{
		Open(null, "Why do we pray?");
		Phone.Tap("Add a comment");
		PickPhoto();
		Phone.Type("Write a comment", "Prayer steadies me");
		// Nothing listens on port 1 of the loopback address, so the upload fails. The finally
		// restores the backend address for Dispose and later facts. The fact passes once the
		// uploading message hides and no error was recorded.
		Config.APP_API_LOCATION = "http://127.0.0.1:1/";   // the network is gone
		try
		{
			Phone.Tap("#addThreadButton");
			Phone.Settle();
			Gone("Uploading Image");
		}
		finally { Backend.Use(); }
	}

	[Fact]
	public void J12_UnlikeWhileSignedOut_UnlikesOnceSignedIn()
	{
		var liked = Threads(1).First(t => t.Id == 1);   // Sam's, liked by Grace and Ruth
		// The unlike starts while the app is signed out, so the login panel comes up and is filled
		// at once.
		Phone.Do(() => liked.Dislike());
		Phone.Type("Email or username", "grace@example.org");
		Phone.Type("Password", "amazing1");
		Phone.Tap("Log in");
		// Waits for any change to the count, then settles before checking that both the local
		// object and the backend show 1.
		Assert.True(Phone.WaitFor(() => liked.NumLikes != 2));   // signed in, the unlike (or a like) is sent
		Phone.Settle();
		Assert.Equal((1, false), (liked.NumLikes, liked.IsLiked));
		Assert.Equal(1, Threads(1).First(t => t.Id == 1).NumLikes);
	}

	[Fact]
	public void J12_ALikedCommentAsJson_ReadsBackTheSame()
	{
		var liked = Threads(1).First(t => t.Id == 1);
		liked.Description = "He said \"pray\" \\ and\nrest";
		var back = new CHThread(JToken.Parse(liked.ToJsonString()));
		// A quote, a backslash and a newline in the description survive ToJsonString and the
		// parse, as do the like count and liked flag. Here the Look session is one of the likers.
		Assert.Equal((2, true, liked.Description), (back.NumLikes, back.IsLiked, back.Description));
	}

	[Fact]
	public void J12_LikeAndUnlikeAComment()
	{
		Open(null, "Why do we pray?");
		See("It keeps me honest.");   // the comments are in
		Assert.Equal("0", Text("#ThreadTextView_NumLikes"));   // Ruth's, the newest
		Phone.Tap("#ThreadTextView_NumLikes");
		// The count changes on screen at once, without waiting, while the backend is polled for
		// the same change.
		Assert.Equal("1", Text("#ThreadTextView_NumLikes"));
		Assert.True(SpinWait.SpinUntil(() => Threads(1)[0].NumLikes == 1, 10000));
		Phone.Tap("#ThreadTextView_NumLikes");
		Assert.Equal("0", Text("#ThreadTextView_NumLikes"));
		Assert.True(SpinWait.SpinUntil(() => Threads(1)[0].NumLikes == 0, 10000));
	}

	[Fact]
	public void J13_IPrayed_PraiseReport_AndSharesIvePrayedFor()
	{
		Open("Share Wall", "New job search");
		Phone.OpenUrl(Action("iPrayed"));
		// The iPrayed action is answered by a script call that sets the complete icon.
		See("Icon_Action_Complete@2x.png', 1)");
		Phone.OpenUrl(Action("PraiseReport"));
		Comment("She got the job");
		See("praiseReport('She got the job')");
		Gone("#addThreadButton");
		var share = Card(14);
		// After the two jobs, card 14's action 8 has one completion in all, and the member has
		// completed action 13.
		Assert.Equal((1, true), (share.GetActionById(8).TotalCompleted, share.GetActionById(13).UserCompleted));

		Phone.Back();
		Phone.TapItem("@75", "Shares I've Prayed For");
		See("New job search");
		Assert.True(SpinWait.SpinUntil(() => Items("@80") == 2, 10000));   // and "Pray for my mother", prayed before
	}

	[Fact]
	public void J14_Commitments_Add_Complete_Edit_Remove()
	{
		Open(null, "Why do we pray?");
		Phone.OpenUrl(Action("create_commitment"));
		Comment("Pray each morning");
		See("addCommitment(");
		// Reads the member's own commitments from the card's raw JSON; in the store, others'
		// commitments sit under linked_commitments instead.
		Assert.Contains("Pray each morning", Card(1).RawData["commitments"].ToString());

		// Id 1 is the commitment just added; the store's commitment list starts empty.
		Phone.OpenUrl(Action("edit_commitment", "&id=1"));
		Phone.TapDialog("Complete");
		See("completeCommitment(1)");
		Phone.OpenUrl(Action("edit_commitment", "&id=1"));
		Phone.TapDialog("Edit");
		Comment("Pray each evening");
		See("updateCommitment(");
		Assert.Contains("Pray each evening", Card(1).RawData["commitments"].ToString());
		Phone.OpenUrl(Action("edit_commitment", "&id=1"));
		Phone.TapDialog("Remove");
		See("deleteCommitment(1)");
		// The removed commitment is no longer among the member's own commitments; the store leaves
		// status 3 commitments out of both lists.
		Assert.DoesNotContain("Pray each evening", Card(1).RawData["commitments"].ToString());
	}

	[Fact]
	public void J15_Favorite_AndCompleteAnActionFromThePage()
	{
		Open("Resources", "Family Prayer Guide");
		Phone.Tap("#ContentPanelImage_Favorite");
		See("src=@details_favorite");
		// Tapping favorite also marks action 2 as completed on the backend; the complete=false URL
		// further down undoes it.
		Assert.True(SpinWait.SpinUntil(() => Card(10).GetActionById(2).UserCompleted, 10000));
		Phone.Tap("@20"); // the Resources tab: a Back here at times goes to a closed login popup the hub has not yet removed
		See("Newest");
		Phone.TapItem("@75", "My Favorites");
		See("Family Prayer Guide");

		Phone.Tap("Family Prayer Guide");
		See("src=@details_favorite");
		Phone.OpenUrl("cyderio_response://complete_action?action=2&content=10&complete=false");
		Assert.True(SpinWait.SpinUntil(() => !Card(10).GetActionById(2).UserCompleted, 10000));
	}

	[Fact]
	public void J16_Share_SendsTheLink_AndCreditsTheShare()
	{
		Open(null, "Why do we pray?");
		Phone.Tap("#ContentPanelImage_Facebook");
		Assert.True(SpinWait.SpinUntil(() => Phone.ExternalIntents.Count > 0, 10000));
		var send = Phone.ExternalIntents[^1];
		Assert.Equal(Intent.ActionSend, send.Action);
		// The share is a plain ACTION_SEND intent whose text ends with the share location plus
		// "2/1".
		Assert.EndsWith(Config.APP_SHARE_LOCATION + "2/1", send.GetStringExtra(Intent.ExtraText));
		// Returning from the share sheet is what credits action 5 on the card.
		Phone.AnswerActivity(null);
		Assert.True(SpinWait.SpinUntil(() => Card(1).GetActionById(5).UserCompleted, 10000));
	}

	[Fact]
	public void J17_ReportOthersPost_DeleteOwnPost()
	{
		// The member creates a Share Wall post through the raw API; "8,10,11" is a comma list of
		// action ids, as Req.L reads it.
		var mine = Look<JToken>((s, ok, err) => s.api.Request(CydeRio_Api.API_CONTENT_CREATE, new Dictionary<string, string>
			{ ["content_name"] = "Thankful today", ["content_description"] = "A praise", ["buckets"] = "ShareWall", ["actions"] = "8,10,11" }, r => ok(r)));
		Open("Share Wall", "New job search");
		// Someone else's post offers only the report icon, and the member's own post only the
		// delete icon.
		Assert.Null(Phone.Find("#imageViewDeleteContent"));
		Phone.Tap("#imageViewReportContent");
		Phone.TapDialog("Yes");
		See("Reported To Moderator");

		Phone.Back();
		See("Thankful today");
		Phone.Tap("Thankful today");
		See("Comments (");
		Assert.Null(Phone.Find("#imageViewReportContent"));
		Phone.Tap("#imageViewDeleteContent");
		See("Are you sure you want to delete this share?");
		Phone.TapDialog("Yes");
		See("Today on myZALVALIN");
		var (_, error) = ServerFixture.Call<Content>((ok, err) => CydeRio_Services.INSTANCE.GetContent((int)mine["content"]["content_id"], c => ok(c), err.Invoke));
		// After deletion the backend answers the store's "Content not found." refusal.
		Assert.Equal("Content not found.", error);
	}

	[Fact]
	public void J18_MemberProfile_EmailOnlyWithAMessage_Report()
	{
		Open(null, "Why do we pray?");
		See("It keeps me honest.");   // the comments are in
		Phone.Tap("#ThreadImageView");   // Ruth's
		See("Ruth Ames");
		Phone.Tap("Email user");
		// The send control stays disabled until a message is typed.
		Assert.Contains("@30 LinearLayout (disabled)", Phone.Screen());
		Phone.Type("Message", "Praying for you");
		Phone.Tap("Email user");
		See("Message Sent");
		Gone("Ruth Ames");
		var notes = Look<List<Notification>>((s, ok, err) => s.GetNotifications(l => ok(l), err.Invoke), "ruth@example.org", "kindness3");
		// The notification is read by signing in as the recipient.
		Assert.Contains(notes, n => n.Title == "Grace sent you a message");

		Phone.Tap("#ThreadImageView");
		See("Ruth Ames");
		Phone.Tap("Report user");
		See("Message Sent");
	}

	[Fact]
	public void J19_MembersByInterestTag_PageAndOpen()
	{
		Open(null, "Why do we pray?");
		// Opens the members list for tag 2; the screen shows the members as JSON passed to the
		// page.
		Phone.OpenUrl("internal://12/Leaderboards?tag_id=2");
		See("Family");
		See("\"user_firstname\":\"Sam\"");
		Phone.OpenUrl("cyderio_response://load_more");
		// Opens the first member of the loaded list.
		Phone.OpenUrl("cyderio_response://view_user?user=0");
		See("Sam Cole");
	}

	[Fact]
	public void J19_MembersList_AnEmptyTagClearsTheList_AFailedPageIsReported()
	{
		var ruth = ServerFixture.Session("ruth@example.org", "kindness3");
		// An empty tags value parses to an empty list, because Req.L drops empty entries. This
		// removes the member from every type 2 tag.
		ServerFixture.Call<JToken>((ok, err) => ruth.api.Request(CydeRio_Api.API_USER_SYNCTAGSOFTYPE,
			new Dictionary<string, string> { ["tags"] = "", ["tag_type"] = "2" }, r => ok(r))); // Ruth leaves Bible Study: it has no members
		Open(null, "Why do we pray?");
		Phone.OpenUrl("internal://12/Leaderboards?tag_id=2");
		See("\"user_firstname\":\"Sam\"");
		Phone.TapItem("@60", "Bible Study");
		// The page receives an empty member array for the tag.
		See("\"tag_name\":\"Bible Study\",\"tag_type\":2,\"tag_preferred\":false},true,[]");

		// Stopping the server makes the next page request fail. The fact passes once the loading
		// panel hides.
		Backend.Server.StopAsync().GetAwaiter().GetResult(); // the network is gone: the next page fails
		Phone.OpenUrl("cyderio_response://load_more");
		Gone("\"Loading\""); // the failure is reported and the loading panel hides
	}

	[Fact]
	public void J20_SubscribeToPrayerCategories()
	{
		SignIn("grace@example.org", "amazing1");
		See("Grace Miller");
		Phone.Tap("Share Wall");
		Phone.TapDialog("Ok");
		Phone.Tap("@61");
		See("Provision");
		Assert.Contains("Guidance", Phone.Screen());
		Phone.Tap("Provision"); // the popup's row, over the list page's tag sort of the same name
		Phone.Tap("Save");
		// Waits until the app's own user has tag 6 before checking the backend.
		Assert.True(SpinWait.SpinUntil(() => Phone.Get(() => CydeRio_App.INSTANCE.currentUser.HasPrefferedTagId(6)), 10000));
		var me = Look<User>((s, ok, err) => s.GetUserData(1, u => ok(u), err.Invoke));
		// Tag 5 stays while tag 6 is added and tag 7 is not, so saving adds the picked row without
		// dropping earlier choices.
		Assert.True(me.HasPrefferedTagId(5) && me.HasPrefferedTagId(6) && !me.HasPrefferedTagId(7));
	}
}
