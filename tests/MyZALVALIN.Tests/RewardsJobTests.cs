/*
 * Signs into seeded accounts and walks through the bell notifications, badge goals, rewards store
 * and account page, checking the dumped screen text for view ids, labels and scale values.
 * Assertions match the dump's own format, such as #id Type "text" lines, so quotes and indentation
 * in the expected strings matter. Some tests point static Config locations at unreachable loopback
 * ports and check that the waiting UI still closes. The J35 stats test calls User.UpdateStats
 * without the app at all.
 */
using System.Text.RegularExpressions;
using CydeRio.Core;
using Xunit;

namespace MyZALVALIN.Tests;

// J21-J24, J35: notifications, badges, the rewards store, my account, reward messages.
public class RewardsJobTests : AppTest
{
	static void Menu(string aItem) { Phone.Tap("Menu"); Phone.Tap(aItem); }

	/// <summary>
	/// Logout shows up only once sign-in has completed, so the test waits for it before going on.
	/// </summary>
	static void SignedIn(string aEmail, string aPassword) { SignIn(aEmail, aPassword); See("Logout"); }

	[Fact]
	public void J21_BellCountListOpenMarksReadClearDeletesAll()
	{
		SignedIn("grace@example.org", "amazing1");
		// This account starts with 2 unread; opening one drops the count to 1.
		See("#textViewAlertNumber TextView \"2\"");
		Phone.Tap("#textViewAlert");
		See("Sam replied to you");
		Phone.Tap("Sam replied to you");
		See("#textViewAlertNumber TextView \"1\"");
		Phone.Tap("#textViewAlert");
		See("Sam replied to you");
		// Read state shows in the layout: the icon still sits before the badge notice's text but
		// no longer before the opened reply. \r is removed so the dump compares the same on any
		// line ending.
		Assert.Contains("#imageView4 ImageView\n                    #textView10 TextView \"You earned First Steps\"", Phone.Screen().Replace("\r", ""));
		Assert.DoesNotContain("#imageView4 ImageView\n                    #textView10 TextView \"Sam replied", Phone.Screen().Replace("\r", ""));
		// Clear all zeroes the count and removes every entry, the older read one included.
		Phone.Tap("Clear all");
		See("#textViewAlertNumber TextView \"0\"");
		Assert.DoesNotContain("Welcome!", Phone.Screen());
	}

	[Fact]
	public void J21_ClearAllThenLeftBeforeItIsDone()
	{
		SignedIn("grace@example.org", "amazing1");
		Phone.Tap("#textViewAlert");
		See("Sam replied to you");
		// Both taps land at once, so the list is left before the clear is answered.
		TapAtOnce("Clear all", "Home");
		See("Today on myZALVALIN");
		Phone.Settle(); // the clear is answered after the list was left
	}

	[Fact]
	public void J22_GoalCellShowsProgressEarnGoesToUrl_HudListsBadges()
	{
		SignedIn("grace@example.org", "amazing1");
		See("Prayer Warrior"); // home is built again for the signed-in member
		Phone.Tap("Prayer Warrior");
		// The goal's progress bar is drawn as a horizontal scale: 0.33 is a third done.
		See("@70 LinearLayout scaleX=0.33");
		Phone.Tap("Earn");
		See("Prayer Wall");
		Menu("Badges");
		See("First Steps");
		Assert.Contains("#linearLayoutProgress LinearLayout scaleX=0.33", Phone.Screen());
		Phone.Tap("First Steps");
		See("You completed your first item.");
		// An earned badge offers no Earn button.
		Assert.DoesNotContain("\"Earn\"", Phone.Screen());
	}

	[Fact]
	public void J22_LockedWhenParentNotEarned()
	{
		SignedIn("sam@example.org", "shepherd2");
		Menu("Badges");
		See("Prayer Warrior");
		Phone.Tap("Prayer Warrior");
		// For this account the parent badge is not earned, so the goal is shown disabled.
		See("@30 LinearLayout (disabled)");
		See("Locked");
	}

	[Fact]
	public void J23_BuyResourceTakesCoinsAndOpensIt_ClaimAgainFree()
	{
		SignedIn("grace@example.org", "amazing1");
		Menu("Rewards");
		See("Bookstore Coupon");
		// The starting balance here is 120 coins.
		See("120 coins, level 3");
		Phone.Tap("Show Newest");
		See("Family Prayer Guide");
		Phone.Tap("Family Prayer Guide");
		See("80 coins");
		Phone.Tap("Buy");
		See("Add a comment");
		Menu("Rewards");
		See("Bookstore Coupon");
		Assert.Matches("\"4[05] coins, level 3\"", Phone.Screen()); // 80 taken; 5 back if the opened resource auto-completed (J8)
		Phone.Tap("Show My Purchases");
		See("Family Prayer Guide");
		Phone.Tap("Family Prayer Guide");
		// A bought item offers Claim instead of Buy, and claiming it charges nothing, as the
		// unchanged balance below shows.
		See("\"Claim\"");
		Phone.Tap("Claim");
		See("Add a comment");
		Menu("Rewards");
		See("Bookstore Coupon");
		Assert.Matches("\"4[05] coins, level 3\"", Phone.Screen());
	}

	[Fact]
	public void J23_AboveRankNothing_ExternalCode_TooFewCoins_Download()
	{
		SignedIn("grace@example.org", "amazing1");
		Menu("Rewards");
		See("Conference Ticket");
		Phone.Tap("Conference Ticket");
		// The ticket is above this account's level, so no Buy is offered.
		Assert.DoesNotContain("\"Buy\"", Phone.Screen());
		Phone.Tap("Bookstore Coupon");
		See("\"Buy\"");
		Phone.Tap("Buy");
		// 120 less the coupon's price leaves 20.
		See("20 coins, level 3");
		Assert.True(SpinWait.SpinUntil(() => !Phone.Screen().Contains("\"Cancel\""), 5000)); // the purchase popup has closed
		Phone.Tap("Bookstore Coupon");
		See("\"Claim\"");
		Phone.Tap("Claim");
		See("Your code: ZAL-2-1");
		Phone.Tap("Show Newest");
		See("Verse Wallpaper");
		Phone.Tap("Verse Wallpaper");
		See("\"Buy\"");
		Phone.Tap("Buy");
		// The wallpaper costs 50, so 20 coins are refused with both amounts in the message.
		See("You need 50 coins; you have 20.");
		Phone.Tap("Cancel");
		Menu("Logout");
		SignedIn("ruth@example.org", "kindness3");
		Menu("Rewards");
		See("900 coins");
		See("Bookstore Coupon");
		Phone.Tap("Show Newest");
		See("Verse Wallpaper");
		Phone.Tap("Verse Wallpaper");
		string files = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // the app's files folder, made by the phone when it started the app
		Phone.Tap("Buy");
		See("Saved wallpaper.png");
		// Buying a download item saves its file in the app's files folder.
		Assert.True(File.Exists(Path.Combine(files, "wallpaper.png")));
	}

	[Fact]
	public void J23_ExternalCodeHandsTheItemOn_FailedDownloadClosesTheLoadingPanel()
	{
		SignedIn("ruth@example.org", "kindness3");
		Menu("Rewards");
		See("Bookstore Coupon");
		// Fetched through the app's services so the coupon passed below is a StoreItem as the
		// store list would hold it.
		var (items, _) = ServerFixture.Call<List<StoreItem>>((ok, err) => CydeRio_Services.INSTANCE.GetStoreItems(i => ok(i), e => err(e)));
		StoreItem bought = null;
		Phone.Do(() => CydeRio_App.INSTANCE.PurchaseItem(items.Find(i => i.Name == "Bookstore Coupon"), i => bought = i, null)); // as the store list asks, with its callback
		Phone.Tap("Buy");
		// Buy must hand the same item to the callback given to PurchaseItem.
		Assert.True(SpinWait.SpinUntil(() => bought != null, 5000));
		Assert.Equal("Bookstore Coupon", bought.Name);
		Assert.True(SpinWait.SpinUntil(() => !Phone.Screen().Contains("\"Cancel\""), 5000)); // the purchase popup has closed

		Config.S3_IMAGEBUCKET_LOCATION = "http://127.0.0.1:9/"; // the file store can't be reached
		Phone.Tap("Show Newest");
		See("Verse Wallpaper");
		Phone.Tap("Verse Wallpaper");
		Phone.Tap("Buy");
		See("\"Purchased\"");
		Assert.True(SpinWait.SpinUntil(() => !Regex.IsMatch(Phone.Screen(), "#upperView LinearLayout\r?\n"), 6000), Phone.Screen()); // the loading panel has closed
	}

	[Fact]
	public void J24_AccountFilledSavedShownInHud_PhotoUploaded_PasswordMismatchSendsNothing()
	{
		SignedIn("grace@example.org", "amazing1");
		See("Prayer Warrior"); // home, built again for the member, hooks its login handler when loaded
		Menu("Edit Account");
		See("grace@example.org");
		Phone.Type("First name", "Gracie");
		QueuePhoto();
		Phone.Tap("Choose photo");
		See("/files/user1_");
		Assert.Contains("Update information", Phone.Screen());   // still on the account page
		Assert.Contains("@50 EditText \"Gracie\"", Phone.Screen());   // the typed name outlives the photo
		Phone.Tap("Update information");
		See("#textViewUserName TextView \"Gracie Miller\"");
		// Mismatched passwords stop the update with a dialog. Signing in again with the old
		// password afterwards shows nothing was sent.
		Phone.Type("New password", "abc12345");
		Phone.Type("Confirm password", "abc99999");
		Phone.Tap("Update information");
		See("Passwords Do Not Match");
		Phone.TapDialog("Okay");
		Menu("Logout");
		SignedIn("grace@example.org", "amazing1");
	}

	[Fact]
	public void J24_PhotoWhenTheUploadFails_TellsSo()
	{
		SignedIn("grace@example.org", "amazing1");
		See("Prayer Warrior");
		Menu("Edit Account");
		See("grace@example.org");
		QueuePhoto();
		CydeRio.Core.Config.APP_API_LOCATION = "http://127.0.0.1:1/";   // the network is gone
		try
		{
			Phone.Tap("Choose photo");
			Phone.Settle();
			// The uploading message must go away even though the upload fails.
			Assert.True(SpinWait.SpinUntil(() => !Phone.Screen().Contains("Uploading Photo"), 10000), Phone.Screen());
		}
		finally { Backend.Use(); }
		Assert.Contains("Update information", Phone.Screen());
	}

	[Fact]
	public void J35_StatsWithANewRank_UpdateAUserNobodyWatches()
	{
		// A fresh User with no listeners. Rank comes from new_rank.rank_id, and points and coins
		// are parsed from the string fields, so "320" becomes 320.
		var user = new CydeRio.Core.User();
		user.UpdateStats(Newtonsoft.Json.Linq.JToken.Parse("{\"xp_reward\":20,\"coin_reward\":5,\"activities\":[],\"new_rank\":{\"rank_id\":\"4\"}," +
			"\"user\":{\"user_points\":\"320\",\"next_level_points\":\"600\",\"user_coins\":\"125\"}}"));
		Assert.Equal((4, 320, 125), (user.Rank, user.Points, user.Coins));
	}

	[Fact]
	public void J35_TrackStepMessageClosesItselfAfterThreeSeconds()
	{
		SignedIn("grace@example.org", "amazing1");
		StartTrack();
		Phone.Tap("Step 1: Grace");
		See("Day Completed!", 20000);
		// The message must close by itself; 6 s leaves room beyond its 3 s close.
		Assert.True(SpinWait.SpinUntil(() => !Phone.Screen().Contains("Day Completed!"), 6000), Phone.Screen());
	}
}
