// The app's own services (CydeRio_Services over CydeRio_Api) against the backend stand-in, one test per area.
using CydeRio.Core;
using Xunit;
using static MyZALVALIN.Tests.ServerFixture;

namespace MyZALVALIN.Tests;

[Collection("CydeRio_App")]
public sealed class ServerTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Each test's instance points Config at this fixture's server again, since app tests in the
	/// same collection set it to unreachable addresses.
	/// </summary>
	public ServerTests(ServerFixture aServer) => aServer.Use();

	[Fact]
	public void SignIn_ChecksThePassword()
	{
		var services = new CydeRio_Services(new User());
		var (user, error) = Call<User>((ok, err) => services.Login("grace@example.org", "amazing1", u => ok(u), e => err(e)));
		Assert.Null(error);
		Assert.Equal(1, user.Id);
		Assert.Equal(120, user.Coins);
		Assert.False(string.IsNullOrEmpty(user.Token));

		// A wrong password comes back through the error callback, with a message containing
		// "incorrect".
		var (_, wrong) = Call<User>((ok, err) => new CydeRio_Services(new User()).Login("grace@example.org", "nope", u => ok(u), e => err(e)));
		Assert.Contains("incorrect", wrong);
	}

	[Fact]
	public void CreateAccount_RefusesATakenEmail()
	{
		// A random eight-hex suffix from an N-format Guid keeps the email unused on every run.
		string email = "new" + Guid.NewGuid().ToString("N")[..8] + "@example.org";
		var services = new CydeRio_Services(new User());
		var (user, error) = Call<User>((ok, err) => services.CreateAccount("Ann", "Lee", email, "secret", "10001", "female", "1999-01-01", new Dictionary<int, string>(), u => ok(u), e => err(e)));
		Assert.Null(error);
		Assert.Equal(email, user.Email);
		// Greater than 3: past the ids of the three accounts these tests sign into.
		Assert.True(user.Id > 3);

		var (_, taken) = Call<User>((ok, err) => new CydeRio_Services(new User()).CreateAccount("Sam", "Two", "SAM@example.org", "x", "1", "male", "2000-01-01", null, u => ok(u), e => err(e)));
		Assert.Contains("already exists", taken);
	}

	[Fact]
	public void ContentList_FiltersByBucketAndPages()
	{
		var services = new CydeRio_Services(new User());
		List<Content> List(int aPage, int aPerPage, string aTag) =>
			Call<List<Content>>((ok, err) => services.GetContentList(aPage, aPerPage, new List<string> { "Questions" }, aTag == null ? new List<string>() : new List<string> { aTag }, 0, l => ok(l), e => err(e))).value;

		var all = List(0, 50, null);
		// Three Questions items, listed newest id first.
		Assert.Equal(3, all.Count);
		Assert.All(all, c => Assert.Equal("Questions", c.Buckets[0].Name));
		Assert.Equal(new[] { 3, 2, 1 }, all.Select(c => c.Id));
		// Page 1 at 2 per page skips ids 3 and 2 and leaves only 1.
		Assert.Equal(new[] { 1 }, List(1, 2, null).Select(c => c.Id));
		// The Family tag keeps only item 2.
		Assert.Equal(new[] { 2 }, List(0, 50, "Family").Select(c => c.Id));
	}

	[Fact]
	public void Thread_AddedComesBackInTheListAndCountsLikes()
	{
		var sam = SignIn("sam@example.org", "shepherd2");
		var (thread, error) = Call<CHThread>((ok, err) => sam.AddThread(2, 2, 0, 0, "Forgiving takes time.", "", t => ok(t), e => err(e)));
		Assert.Null(error);
		List<CHThread> Threads() => Call<List<CHThread>>((ok, err) => sam.ListThreads(2, 2, 0, 0, 0, l => ok(l), e => err(e))).value;

		var listed = Assert.Single(Threads(), t => t.Id == thread.Id);
		Assert.Equal("Forgiving takes time.", listed.Description);
		Assert.Equal(0, listed.NumLikes);

		Assert.Null(Call<string>((ok, err) => sam.LikeThread(thread.Id, s => ok(s), e => err(e))).error);
		// The api caches by URL, so without clearing it the re-list would return the old like
		// count.
		sam.api.ClearUrlCache();
		Assert.Equal(1, Threads().Single(t => t.Id == thread.Id).NumLikes);
		Assert.Null(Call<string>((ok, err) => sam.DislikeThread(thread.Id, s => ok(s), e => err(e))).error);
		sam.api.ClearUrlCache();
		Assert.Equal(0, Threads().Single(t => t.Id == thread.Id).NumLikes);
	}

	[Fact]
	public void Purchase_NeedsEnoughCoinsAndTakesThem()
	{
		var ruth = SignIn("ruth@example.org", "kindness3");
		Assert.Null(Call<string>((ok, err) => ruth.PurchaseItem(2, s => ok(s), e => err(e))).error);
		var (me, _) = Call<User>((ok, err) => ruth.GetUserData(3, u => ok(u), e => err(e)));
		// The purchase of item 2 took 100 of this account's 900 coins.
		Assert.Equal(800, me.Coins);

		var sam = SignIn("sam@example.org", "shepherd2");
		// The other account is refused item 1 for too few coins and item 2 for too low a level.
		Assert.Contains("coins", Call<string>((ok, err) => sam.PurchaseItem(1, s => ok(s), e => err(e))).error);
		Assert.Contains("level", Call<string>((ok, err) => sam.PurchaseItem(2, s => ok(s), e => err(e))).error);
	}

	[Fact]
	public void Notifications_CountAndMarkRead()
	{
		var grace = SignIn("grace@example.org", "amazing1");
		// Clears the URL cache first so each count asks the server again.
		int Count() { grace.api.ClearUrlCache(); return Call<int>((ok, err) => grace.GetNotificationsCount(n => ok(n), e => err(e))).value; }
		var (notes, _) = Call<List<Notification>>((ok, err) => grace.GetNotifications(l => ok(l), e => err(e)));
		int unread = notes.Count(n => !n.IsViewed);
		Assert.True(unread > 0);
		Assert.Equal(unread, Count());

		Assert.Null(Call<string>((ok, err) => grace.NotificationMarkAsRead(notes.First(n => !n.IsViewed).Id, s => ok(s), e => err(e))).error);
		// Marking one notice read lowers the server's unread count by exactly one.
		Assert.Equal(unread - 1, Count());
	}
}
