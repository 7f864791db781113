/*
 * The app is driven on the phone through the helpers inherited from AppTest, which tap, type and
 * wait for text in the screen dump; each fact starts on the home screen that the base constructor
 * has already waited for. The facts cover the hub's tabs, signing in from the menu and from pages
 * or sorts that ask for it, signing out, registering, password reset and the refusals of these
 * forms. Two checks work below the screen. One builds a User from raw JSON. LoginError signs in
 * through a fresh CydeRio_Services, so the backend's state is checked apart from what the app
 * shows.
 */
using CydeRio.Core;
using Xunit;

namespace MyZALVALIN.Tests;

// J1-J5: the start, and the account jobs, run on the phone as a person would.
public class AccountJobTests : AppTest
{
	[Fact]
	public void Home_ShowsTheHubTabsAndTheBackendsHomeData()
	{
		var screen = Phone.Screen();
		// The quotes match the dump's quoted view text, so "Home" matches a view whose whole text
		// is Home, not one that only contains the word.
		foreach (var tab in new[] { "Home", "Resources", "Tracks", "Share Wall", "Meditate" })
			Assert.Contains("\"" + tab + "\"", screen);
		Assert.Contains("Your Growth Goals", screen);
		Assert.Contains("Morning Light", screen);
	}

	[Fact]
	public void Home_APageClosedBeforeItsDataArrives_ClosesCleanly()
	{
		var hub = BrateLin.ProjectMainActivity.PINSTANCE;
		Phone.Do(() =>
		{
			// The page is loaded and destroyed in one Phone.Do block, so no backend answer can
			// arrive before the destroy. The fact passes when Dispose finds no recorded error.
			hub.GetViewFromIntent("HomeNotLoaded", typeof(BrateLin.Activities.FeaturedPanelActivity));
			hub.LocalActivityManager.DestroyActivity("HomeNotLoaded", true);
		});
	}

	[Fact]
	public void J2_LogIn_FromTheHud_AndWhenALoginOnlySortAsks()
	{
		SignIn("grace@example.org", "amazing1");
		See("Grace Miller");
		var screen = Phone.Screen();
		Assert.Contains("\"Logout\"", screen);
		Assert.Contains("\"Edit Account\"", screen);
		// The quoted "Login" entry is gone, so the menu has switched to its signed-in form, not
		// just added entries.
		Assert.DoesNotContain("\"Login\"", screen);

		Phone.Tap("Logout");
		See("\"Login\"");
		Phone.Settle(); // home has reloaded
		Phone.Tap("Resources");
		See("Family Prayer Guide");
		// Picking a sort that needs a signed-in user while signed out brings up the login panel
		// instead of sorting.
		Phone.TapItem("@75", "Commented On");
		See("Forgot password?");
		Phone.Type("Email or username", "grace@example.org");
		Phone.Type("Password", "amazing1");
		Phone.Tap("Log in");
		See("No results"); // the sort ran after the login: Grace commented on no resource
		Assert.Contains("Grace Miller", Phone.Screen());
	}

	[Fact]
	public void J2_LogIn_AskedByAPage_CompletesAfterThePageWasLeft()
	{
		Phone.Tap("@50");
		See("Prayer & Meditation");
		Phone.OpenUrl("cyderio_response://login");
		See("Forgot password?");
		Phone.Tap("Menu");
		Phone.Tap("Home"); // the meditate page is left (destroyed) while the login panel stays
		Phone.Type("Email or username", "grace@example.org");
		Phone.Type("Password", "amazing1");
		Phone.Tap("Log in");
		See("Grace Miller");
		Phone.Settle();
		// The login's callback reached a page that no longer exists; this checks that it was
		// dropped without an error.
		Assert.Null(Phone.LastError);
	}

	[Fact]
	public void J2_UserData_NullDimensionsSignIn_AFailedReloadStillCompletes()
	{
		var user = new User();
		// The user_id is a string and dimensions is an explicit null; Login must still sign in and
		// give an empty Dimensions list, not null.
		user.Login(Newtonsoft.Json.Linq.JToken.Parse("{\"user_id\":\"4\",\"user_firstname\":\"Lee\",\"token\":\"t4\",\"dimensions\":null}"));
		Assert.True(user.IsLoggedIn());
		Assert.Empty(user.Dimensions);

		bool done = false;
		// The backend knows no user 4, so the reload fails; the callback must still run, or
		// WaitFor returns false.
		Phone.Do(() => user.ReloadUser(() => done = true));   // user 4 is not on the backend
		Assert.True(Phone.WaitFor(() => done));
	}

	[Fact]
	public void J3_LogOut_ShowsLoginAndReloadsHome()
	{
		SignIn("grace@example.org", "amazing1");
		See("\"Logout\"");
		Phone.Tap("Resources");
		See("Family Prayer Guide");
		Phone.Tap("Logout");
		See("\"Login\"");
		See("Today on myZALVALIN");
		Assert.DoesNotContain("Grace Miller", Phone.Screen());
		// The signed-in resources list is gone as well as the name, so home was rebuilt, not only
		// the menu.
		Assert.DoesNotContain("Family Prayer Guide", Phone.Screen());
	}

	[Fact]
	public void J4_Register_CreatesTheAccountAndSignsIn()
	{
		Register("Ann", "ann@example.org", "secret1", "secret1");
		See("Ann Lee");
		Assert.Contains("\"Logout\"", Phone.Screen());
		// The backend itself now accepts the new credentials.
		Assert.Null(LoginError("ann@example.org", "secret1"));
	}

	[Fact]
	public void J5_ForgotPassword_ForAKnownEmail()
	{
		Phone.Tap("Menu");
		Phone.Tap("Login");
		Phone.Tap("Forgot password?");
		Phone.Type("Email", "grace@example.org");
		Phone.Tap("Reset password");
		See("Password Reset!");
	}

	[Fact]
	public void AccountForms_ShowTheirRefusals_AndChangeNothing()
	{
		SignIn("grace@example.org", "wrong");
		See("The email or password is incorrect.");
		Phone.Tap("Forgot password?");
		Phone.Type("Email", "nobody@example.org");
		Phone.Tap("Reset password");
		See("No account uses that email.");
		Phone.Back();
		Phone.Back();

		// The confirmation differs, so the form shows a dialog that must be dismissed before
		// retrying.
		Register("Ann", "ann@example.org", "secret1", "secret2");
		See("Passwords Do Not Match");
		Phone.TapDialog("Okay");
		Phone.Type("Confirm password", "secret1");
		// The confirmation is corrected and the email changed to one already taken, so the second
		// refusal comes from the duplicate email.
		Phone.Type("Email", "grace@example.org");
		Phone.Tap("Create account");
		See("An account with that email already exists.");
		Assert.DoesNotContain("\"Logout\"", Phone.Screen());

		// Neither attempt created an account, and the existing account's password was not changed
		// to the new one.
		Assert.NotNull(LoginError("ann@example.org", "secret1"));
		Assert.NotNull(LoginError("grace@example.org", "secret1"));
	}

	/// <summary>
	/// Only fills and submits the create form; callers wait for the outcome themselves.
	/// </summary>
	static void Register(string aName, string aEmail, string aPassword, string aConfirm)
	{
		Phone.Tap("Menu");
		Phone.Tap("Login");
		Phone.Tap("Create account");
		Phone.Type("First name", aName);
		Phone.Type("Last name", "Lee");
		Phone.Type("Email", aEmail);
		Phone.Type("Password", aPassword);
		Phone.Type("Confirm password", aConfirm);
		Phone.Tap("Create account");
	}

	// A second look at the backend: signing in with these, through the app's services (null when it works).
	static string LoginError(string aEmail, string aPassword) =>
		ServerFixture.Call<User>((ok, err) => new CydeRio_Services(new User()).Login(aEmail, aPassword, u => ok(u), e => err(e))).error;
}
