/*
 * Exercises the core layer without the real panels. The app's show-panel delegates are replaced by
 * small recorders that append a line to a shared list, so each test reads which screen came up
 * last and with what arguments. Each test gets a fresh ServerFixture, put to use in the
 * constructor and disposed afterwards. Disposal also clears the saved user, so the next test
 * starts signed out. Calls into the app run on the main looper, and waits poll there for about
 * five seconds, because login and server answers complete later.
 */
using System.Collections.Specialized;
using Android.OS;
using CydeRio.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyZALVALIN.Tests
{
    // The core layer's rules (CydeRio_App router and login gate, ContentIterator, SortType, User) through its own
    // code, answered by the backend stand-in; the panels are plain recorders. The app is a singleton: one collection.
    [Collection("CydeRio_App")]
    public class CoreTests : IDisposable
    {
        readonly ServerFixture mBackend = new ServerFixture();
        /// <summary>
        /// Screens shown, in order. Recorders append to it, and tests mostly compare its last
        /// entry.
        /// </summary>
        readonly List<string> mShown = new List<string>();
        /// <summary>
        /// The login panel created most recently, kept so a test can fire its login event.
        /// </summary>
        LoginPanel mLogin;

        public CoreTests() { mBackend.Use(); }

        public void Dispose()
        {
            mBackend.Dispose();
            // savedUser is static, so without this a sign-in would carry over into the next test.
            CydeRio_App.savedUser = null;
        }

        static void Ui(Action a) { Looper.MainLooper.Invoke(a); }

        static void WaitFor(Func<bool> aDone)
        {
            // Polls up to 500 times, 10 ms apart, then checks once more so a timeout fails on a
            // false condition.
            for (int i = 0; i < 500 && !Looper.MainLooper.Invoke(aDone); i++) Thread.Sleep(10);
            Assert.True(Looper.MainLooper.Invoke(aDone));
        }

        CydeRio_App Launch()
        {
            var app = new CydeRio_App();
            app.ShowHudPanelDelegate = () => new Hud();
            app.ShowFeaturedPanelDelegate = () => { mShown.Add("featured"); return new Featured(); };
            // For example, state 12 with tag_id 5 logs "custom Meditate Morning tag=5".
            app.ShowCustomPanelDelegate = (a, b, q) => { mShown.Add("custom " + a + " " + b + " tag=" + q["tag_id"]); return new Custom(); };
            // Records the create screen but returns null, so no panel object exists for it.
            app.ShowCreateContentPanelDelegate = (b, t) => { mShown.Add("create " + string.Join(",", b) + " " + string.Join(",", t)); return null; };
            app.ShowContentListPanelDelegate = (b, t, key) => { mShown.Add("list " + string.Join(",", b) + " " + string.Join(",", t)); return new ListPanel(); };
            // Here every bucket gets only a Newest sort with no source.
            app.GetSortListDelegate = (b, t) => new List<SortType> { new SortType("Newest", SortType.SOURCE_CONTENT.NONE) };
            app.ShowLoginPanelDelegate = () => { mShown.Add("login"); return mLogin = new LoginPanel(); };
            app.HideLoginPanelDelegate = p => mShown.Add("hide login");
            app.ShowLoadingPanelDelegate = () => new Loading();
            Ui(() => app.Init());
            // Init runs on the main looper, and launched turns true once startup has finished.
            WaitFor(() => app.launched);
            return app;
        }

        [Fact]
        public void RouterReachesTheStateOfTheUrlWithItsArgumentsAndQuery_AndBackReturns()
        {
            var app = Launch();
            Assert.Equal("featured", mShown.Last());
            // Startup shows the featured panel as the first history entry.
            Assert.Equal(1, app.historyLength);

            // The leading number selects the state. State 12 shows the custom panel with the next
            // two path parts, and the query string reaches lastParams.
            Ui(() => app.NavigateToUrl("/12/Meditate/Morning?tag_id=5"));
            Assert.Equal("custom Meditate Morning tag=5", mShown.Last());
            Assert.Equal("5", app.lastParams["tag_id"]);

            // State 3 shows a list whose second path part splits on commas into tags, and
            // section_header sets the hud's section.
            Ui(() => app.NavigateToUrl("/3/Questions/Faith,Hope?section_header=Prayer"));
            Assert.Equal("list Questions Faith,Hope", mShown.Last());
            Assert.Equal("Prayer", ((Hud)app.hud).Section);

            // State 7 opens the create panel with no tags, logged with a trailing space. History
            // is now 4 deep.
            Ui(() => app.NavigateToUrl("/7/ShareWall"));
            Assert.Equal("create ShareWall ", mShown.Last());
            Assert.Equal(4, app.historyLength);

            // Each Back shows the previous entry again. After two steps, history goes from 4 to 2.
            Ui(() => app.Back());
            Assert.Equal("list Questions Faith,Hope", mShown.Last());
            Ui(() => app.Back());
            Assert.Equal("custom Meditate Morning tag=5", mShown.Last());
            Assert.Equal(2, app.historyLength);

            Ui(() => app.NavigateToUrl("/FEATURED"));
            Assert.Equal("featured", mShown.Last());
            // After both calls history is 3, so only one of these two calls added an entry.
            Ui(() => app.NavigateToUrl("/99/x"));
            Assert.Equal(3, app.historyLength);
        }

        [Fact]
        public void RequireLogin_SignedOutShowsLoginAndRetriesAfterIt_SignedInRunsAtOnce()
        {
            var app = Launch();
            int runs = 0;

            // Signed out, the action is held and the login panel is shown instead.
            Ui(() => app.RequireLogin(() => runs++));
            Assert.Equal("login", mShown.Last());
            // Firing the panel's login event signs in against the server. The held action then
            // runs once, and the panel is hidden.
            Ui(() => mLogin.Login("grace@example.org", "amazing1"));
            WaitFor(() => runs == 1);
            Assert.Contains("hide login", mShown);
            Assert.True(app.currentUser.IsLoggedIn());
            Assert.NotNull(CydeRio_App.savedUser);

            // Signed in, the action runs immediately, so runs is 2 without any wait, and no second
            // login panel appears.
            Ui(() => app.RequireLogin(() => runs++));
            Assert.Equal(2, runs);
            Assert.Equal(1, mShown.Count(s => s == "login"));
        }

        [Fact]
        public void ContentIteratorSteps_OnTheServer_AfterAskingSignedOutUsersToLogIn()
        {
            var grace = ServerFixture.SignIn("grace@example.org", "amazing1");
            var (iterator, error) = ServerFixture.Call<ContentIterator>((ok, err) => grace.CreateIterator(1, 20, 1, 1, i => ok(i), e => err(e)));
            // The new iterator starts at position 0 of 3 steps.
            Assert.Equal((null, 0, 3), (error, iterator.Position, iterator.Total));
            var app = Launch();
            int changes = 0;
            iterator.onStatusChange += i => changes++;

            // The app has no signed-in user yet, so this asks for login first and raises no
            // change.
            Ui(() => iterator.Increment());
            Assert.Equal("login", mShown.Last());
            Assert.Equal(0, changes);
            // After login the step reaches the server, and the position becomes 1 of 3, not yet
            // complete.
            Ui(() => mLogin.Login("grace@example.org", "amazing1"));
            WaitFor(() => changes == 1);
            Assert.Equal(1, iterator.Position);
            Assert.False(iterator.Complete);

            // Setting the position to the total marks the iterator complete.
            Ui(() => iterator.SetPosition(3));
            WaitFor(() => changes == 2);
            Assert.Equal(3, iterator.Position);
            Assert.True(iterator.Complete);
        }

        [Fact]
        public void SortListsFollowTheBucketAndTheBackendsTags()
        {
            Launch();
            Assert.Equal(30, Config.HELP_RESOURCE_ID);
            // This class builds its own sort lists, unlike the single-entry delegate that Launch
            // installs.
            var app = new Custom_App();

            var questions = app.GetSortListDelegate(new List<string> { "Questions" }, new List<string>());
            // Four fixed sorts come first, then one sort per backend tag.
            Assert.Equal(new[] { "Newest", "Recommended", "Commented On", "Favorites", "Faith", "Family", "Bible Study" }, questions.Select(s => s.Lang));
            Assert.Equal(SortType.SOURCE_CONTENT.NONE, questions[0].Source);
            // The Newest sort loads 50 items per page.
            Assert.Equal(50, questions[0].NumPerPage);
            Assert.Equal((SortType.SOURCE_CONTENT.BYACTION_UNCOMPLETE, 1), (questions[1].Source, questions[1].ActionId));
            // A tag sort carries its bucket and tag name as strings.
            Assert.Equal((SortType.SOURCE_CONTENT.BYTAG, "Questions", "Faith"), (questions[4].Source, questions[4].Buckets, questions[4].Tags));

            var shares = app.GetSortListDelegate(new List<string> { "ShareWall" }, new List<string>());
            Assert.Equal(new[] { "Newest", "Commented On", "Shares I've Prayed For", "My Shares", "Healing", "Provision", "Guidance" }, shares.Select(s => s.Lang));
            // An unknown bucket gets an empty list, not a default one.
            Assert.Empty(app.GetSortListDelegate(new List<string> { "Unknown" }, new List<string>()));
        }

        [Fact]
        public void UserLoginReadsTheServersUserRecord()
        {
            var user = new User();
            int logins = 0;
            user.onUserLogIn += u => logins++;
            Assert.False(user.IsLoggedIn());

            // The services object is built around this user, and login fills that same instance
            // from the server's record.
            var (_, error) = ServerFixture.Call<User>((ok, err) => new CydeRio_Services(user).Login("grace@example.org", "amazing1", u => ok(u), e => err(e)));
            Assert.Null(error);
            Assert.True(user.IsLoggedIn());
            // onUserLogIn has fired exactly once for the one login.
            Assert.Equal((1, "Grace", 250, 1), (user.Id, user.Firstname, user.Points, logins));
            Assert.False(string.IsNullOrEmpty(user.Token));
            Assert.EndsWith("avatar.png", user.Avatar);

            user.Logout();
            Assert.False(user.IsLoggedIn());
        }

        /// <summary>
        /// Records only the section. The other hud calls do nothing.
        /// </summary>
        class Hud : IHud
        {
            public string Section;
            public event OnUserInput_Empty onShowMenu, onBack, onNotifications, onHome;
            public void ShowBackButton(bool aVisible) { }
            public void SetSection(string aString) { Section = aString; }
            public void SetUser(User aUser) { }
            public void Bounce() { }
        }

        class LoginPanel : ILoginPanel
        {
            public event OnUserInput_Login onLogin;
            public event OnUserInput_SelectString onForgotPassword, onLoginWithFacebook;
            public event OnUserInput_Empty onCancel, onRegister;
            /// <summary>
            /// Raises onLogin directly, as submitting the form would.
            /// </summary>
            public void Login(string aName, string aPassword) { onLogin(aName, aPassword); }
        }

        class Loading : ILoadingPanel { public void ChangeMessage(string aMessage) { } }

        class Featured : IFeaturedPanel
        {
            public event OnUserInput_SelectAd onViewAd;
            public void LoadFeatured() { }
            public void OnReturnToApp() { }
        }

        class Custom : ICustomPanel
        {
            public void LoadCustom(string aOpt1, string aOpt2, NameValueCollection aParams) { }
            public void OnReturnToApp() { }
        }

        /// <summary>
        /// Accepts every list call and drops it. Tests only check that the list panel was shown.
        /// </summary>
        class ListPanel : IContentListPanel
        {
            public event OnUserInput_SelectString onViewUrl;
            public event OnUserInput_Empty onLoadMore;
            public event OnUserInput_SelectSortType onChangeSort;
            public void SetContent(List<Content> aContent) { }
            public void PageReset() { }
            public void SetSortOptions(List<SortType> aContent) { }
            public void AddToContent(List<Content> aContent) { }
            public void ScrollToRefresh() { }
        }
    }
}
