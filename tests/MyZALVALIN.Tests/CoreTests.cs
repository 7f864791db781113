using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Web;
using Android.OS;
using CydeRio.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyZALVALIN.Tests
{
    // The core layer (CydeRio_App router and login, ContentIterator, SortType, User) through its own code.
    // The app is a singleton, so every test that builds one is in this collection.
    [Collection("CydeRio_App")]
    public class CoreTests : IDisposable
    {
        const string USER = "{'user_id':'7','user_rank':'2','user_firstname':'Ann','user_email':'ann@example.org','user_icon':'ann.png'," +
                            "'token':'tok7','user_token':'tok7','user_password_md5':'md5pw','user_points':'40','user_coins':'5','next_level_points':'0'}";

        readonly List<string> mShown = new List<string>();
        readonly List<(string path, NameValueCollection form)> mRequests = new List<(string, NameValueCollection)>();
        Func<string, NameValueCollection, string> mAnswer = (p, f) => "{'success':'false','message':'no'}";
        HttpListener mServer;
        LoginPanel mLogin;
        CydeRio_App mApp;

        public void Dispose()
        {
            mServer?.Close();
            CydeRio_App.savedUser = null;
        }

        static void Ui(Action a) { Looper.MainLooper.Invoke(a); }

        static void WaitFor(Func<bool> aDone)
        {
            for (int i = 0; i < 500 && !Looper.MainLooper.Invoke(aDone); i++) Thread.Sleep(10);
            Assert.True(Looper.MainLooper.Invoke(aDone));
        }

        // A backend answering on a loopback port (mAnswer), or, without one, a closed port.
        void Serve()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            mServer = new HttpListener();
            mServer.Prefixes.Add("http://127.0.0.1:" + port + "/");
            mServer.Start();
            Confg.APP_API_LOCATION = "http://127.0.0.1:" + port + "/api/";
            Task.Run(async () =>
            {
                while (mServer.IsListening)
                {
                    var c = await mServer.GetContextAsync();
                    var form = HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd());
                    lock (mRequests) mRequests.Add((c.Request.Url.AbsolutePath, form));
                    byte[] body = System.Text.Encoding.UTF8.GetBytes(JObject.Parse(mAnswer(c.Request.Url.AbsolutePath, form)).ToString());
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            });
        }

        CydeRio_App Launch()
        {
            if (mServer == null) Confg.APP_API_LOCATION = "http://127.0.0.1:9/api/";
            mApp = new CydeRio_App();
            mApp.ShowHudPanelDelegate = () => new Hud();
            mApp.ShowFeaturedPanelDelegate = () => { mShown.Add("featured"); return new Featured(); };
            mApp.ShowCustomPanelDelegate = (a, b, q) => { mShown.Add("custom " + a + " " + b + " tag=" + q["tag_id"]); return new Custom(); };
            mApp.ShowCreateContentPanelDelegate = (b, t) => { mShown.Add("create " + string.Join(",", b) + " " + string.Join(",", t)); return null; };
            mApp.ShowContentListPanelDelegate = (b, t, key) => { mShown.Add("list " + string.Join(",", b) + " " + string.Join(",", t)); return new ListPanel(); };
            mApp.GetSortListDelegate = (b, t) => new List<SortType> { new SortType("Newest", SortType.SOURCE_CONTENT.NONE) };
            mApp.ShowLoginPanelDelegate = () => { mShown.Add("login"); return mLogin = new LoginPanel(); };
            mApp.HideLoginPanelDelegate = p => mShown.Add("hide login");
            mApp.ShowLoadingPanelDelegate = () => new Loading();
            Ui(() => mApp.Init());
            WaitFor(() => mApp.launched);
            return mApp;
        }

        [Fact]
        public void RouterReachesTheStateOfTheUrlWithItsArgumentsAndQuery_AndBackReturns()
        {
            var app = Launch();
            Assert.Equal("featured", mShown.Last());
            Assert.Equal(1, app.historyLength);

            Ui(() => app.NavigateToUrl("/12/Meditate/Morning?tag_id=5"));
            Assert.Equal("custom Meditate Morning tag=5", mShown.Last());
            Assert.Equal("5", app.lastParams["tag_id"]);

            Ui(() => app.NavigateToUrl("/3/Questions/Faith,Hope?section_header=Prayer"));
            Assert.Equal("list Questions Faith,Hope", mShown.Last());
            Assert.Equal("Prayer", ((Hud)app.hud).Section);

            Ui(() => app.NavigateToUrl("/7/ShareWall"));
            Assert.Equal("create ShareWall ", mShown.Last());
            Assert.Equal(4, app.historyLength);

            Ui(() => app.Back());
            Assert.Equal("list Questions Faith,Hope", mShown.Last());
            Ui(() => app.Back());
            Assert.Equal("custom Meditate Morning tag=5", mShown.Last());
            Assert.Equal(2, app.historyLength);

            Ui(() => app.NavigateToUrl("/FEATURED"));
            Assert.Equal("featured", mShown.Last());
            Ui(() => app.NavigateToUrl("/99/x"));
            Assert.Equal(3, app.historyLength);
        }

        [Fact]
        public void RequireLogin_SignedOutShowsLoginAndRetriesAfterIt_SignedInRunsAtOnce()
        {
            Serve();
            mAnswer = (path, form) => path.EndsWith(CydeRio_Api.API_USER_LOGIN) && form["user_password"] == "pw"
                ? "{'success':'true','user':" + USER + "}" : "{'success':'false','message':'Wrong password'}";
            var app = Launch();
            int runs = 0;

            Ui(() => app.RequireLogin(() => runs++));
            Assert.Equal("login", mShown.Last());
            Ui(() => mLogin.Login("ann@example.org", "bad"));
            WaitFor(() => mRequests.Count(r => r.path.EndsWith("api_user_login.php")) == 1);
            Assert.Equal(0, runs);

            Ui(() => mLogin.Login("ann@example.org", "pw"));
            WaitFor(() => runs == 1);
            Assert.Equal("hide login", mShown.Last());
            Assert.True(app.currentUser.IsLoggedIn());
            Assert.NotNull(CydeRio_App.savedUser);

            Ui(() => app.RequireLogin(() => runs++));
            Assert.Equal(2, runs);
            Assert.Equal(1, mShown.Count(s => s == "login"));
        }

        [Fact]
        public void ContentIteratorSteps_OnTheServerWithTheUsersCredentials_AndAsksSignedOutUsersToLogIn()
        {
            Serve();
            mAnswer = (path, form) => "{'success':'true','iterator':{'iterator_id':'" + form["iterator_id"] + "','iterator_position':'" +
                (form["iterator_position"] ?? "2") + "','iterator_total':'3','iterator_complete':'" + (form["iterator_position"] == "3" ? "true" : "false") + "'}}";
            var app = Launch();
            var iterator = new ContentIterator(JToken.Parse("{'iterator_id':'4','iterator_position':'1','iterator_total':'3'}"));
            int changes = 0;
            iterator.onStatusChange += i => changes++;

            Ui(() => iterator.Increment());
            Assert.Equal("login", mShown.Last());
            Assert.DoesNotContain(mRequests, r => r.path.Contains("iterator"));

            Ui(() => app.currentUser.Login(JToken.Parse(USER)));
            Ui(() => iterator.Increment());
            WaitFor(() => changes == 1);
            Assert.Equal(2, iterator.Position);
            Assert.False(iterator.Complete);
            var sent = mRequests.Last();
            Assert.Equal("/api/api_iterator_increment.php", sent.path);
            Assert.Equal(new[] { "4", "7", "md5pw", "tok7" }, new[] { sent.form["iterator_id"], sent.form["user_id"], sent.form["user_password"], sent.form["token"] });

            Ui(() => iterator.SetPosition(3));
            WaitFor(() => changes == 2);
            Assert.Equal(3, iterator.Position);
            Assert.True(iterator.Complete);
        }

        [Fact]
        public void SortListsFollowTheBucketAndTheConfiguredTags()
        {
            var tags = Confg.TAGS;
            try
            {
                new CydeRio_App().OnConfigsLoaded("{'success':'true','config':{'HELP_RESOURCE_ID':'12'},'tags':[" +
                    "{'tag_id':'1','tag_name':'Faith','tag_type':'2'},{'tag_id':'2','tag_name':'Healing','tag_type':'4'}]}");
                Assert.Equal(12, Confg.HELP_RESOURCE_ID);
                var app = new Custom_App();

                var questions = app.GetSortListDelegate(new List<string> { "Questions" }, new List<string>());
                Assert.Equal(new[] { "Newest", "Recommended", "Commented On", "Favorites", "Faith" }, questions.Select(s => s.Lang));
                Assert.Equal(SortType.SOURCE_CONTENT.NONE, questions[0].Source);
                Assert.Equal(50, questions[0].NumPerPage);
                Assert.Equal((SortType.SOURCE_CONTENT.BYACTION_UNCOMPLETE, 1), (questions[1].Source, questions[1].ActionId));
                Assert.Equal((SortType.SOURCE_CONTENT.BYTAG, "Questions", "Faith"), (questions[4].Source, questions[4].Buckets, questions[4].Tags));

                var shares = app.GetSortListDelegate(new List<string> { "ShareWall" }, new List<string>());
                Assert.Equal(new[] { "Newest", "Commented On", "Shares I've Prayed For", "My Shares", "Healing" }, shares.Select(s => s.Lang));
                Assert.Empty(app.GetSortListDelegate(new List<string> { "Unknown" }, new List<string>()));
            }
            finally
            {
                Confg.TAGS = tags;
                Confg.HELP_RESOURCE_ID = 0;
            }
        }

        [Fact]
        public void UserLoginReadsTheServersUserRecord()
        {
            var user = new User();
            int logins = 0;
            user.onUserLogIn += u => logins++;
            Assert.False(user.IsLoggedIn());

            user.Login(JToken.Parse(USER));
            Assert.True(user.IsLoggedIn());
            Assert.Equal((7, "Ann", "tok7", "md5pw", 40, 40, "ann.png"), (user.Id, user.Firstname, user.Token, user.PasswordMD5, user.Points, user.NextLevelPoints, user.Avatar));
            Assert.Equal(1, logins);

            user.Login(JToken.Parse(USER.Replace("'user_points':'40'", "'user_points':'60'")), false);
            Assert.Equal(60, user.Points);
            Assert.Equal(1, logins);

            user.Logout();
            Assert.False(user.IsLoggedIn());
        }

        class Hud : IHud
        {
            public string Section;
            public event OnUserInput_Emtpy onShowMenu, onBack, onNotifications, onHome;
            public void ShowBackButton(bool aVisible) { }
            public void SetSection(string aString) { Section = aString; }
            public void SetUser(User aUser) { }
            public void Bounce() { }
        }

        class LoginPanel : ILoginPanel
        {
            public event OnUserInput_Login onLogin;
            public event OnUserInput_SelectString onForgotPassword, onLoginWithFacebook;
            public event OnUserInput_Emtpy onCancel, onRegister;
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

        class ListPanel : IContentListPanel
        {
            public event OnUserInput_SelectString onViewUrl;
            public event OnUserInput_Emtpy onLoadMore;
            public event OnUserInput_SelectSortType onChangeSort;
            public void SetContent(List<Content> aContent) { }
            public void PageReset() { }
            public void SetSortOptions(List<SortType> aContent) { }
            public void AddToContent(List<Content> aContent) { }
            public void ScrollToRefresh() { }
        }
    }
}
