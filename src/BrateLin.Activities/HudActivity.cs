/*
 * Side menu activity that shows the current user's name and avatar, toggles between login and
 * logout entries, and holds the navigation entries. OnCreate inflates the layout, and
 * PrepareControls wires click handlers, label texts, fonts and the version line. Some entries
 * raise events (onLogin, onLogout, onViewAccount, onViewStore, onViewSearch) for the host to act
 * on; others navigate straight to a path through CydeRio_App. SetUser subscribes to the user's
 * events, and login, logout or update events re-run SetupUser on the UI thread to switch the
 * visible controls. SetupUser and ShowHideUser read mUser, so SetUser has to run first.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using CydeRio.Core;

namespace BrateLin.Activities
{
    /// <summary>
    /// Registered with Android as an activity. It implements the menu interface whose events the
    /// host subscribes to.
    /// </summary>
    [Activity(Label = "galnoNix")]
    public class HudActivity : Activity, IMenu
    {
        /// <summary>
        /// The user whose events drive this menu; it is replaced through SetUser.
        /// </summary>
        protected User mUser;
        protected LinearLayout linearLayoutUserButtonsContainer;
        protected LinearLayout linearLayoutMenuLogin;
        protected LinearLayout linearLayoutMenuLogout;

        /// <summary>
        /// Menu events raised by the click handlers below, each only when a subscriber is attached.
        /// </summary>
        public event OnUserInput_Empty onViewSearch;
        public event OnUserInput_Empty onViewQuestions;
        public event OnUserInput_Empty onViewAccount;
        public event OnUserInput_Empty onViewMyNotifications;  
        public event OnUserInput_Empty onLogin;
        public event OnUserInput_Empty onLogout;
        public event OnUserInput_Empty onViewStore;
        public event OnUserInput_Empty onViewHistory;

        // ===============================================================================================
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LayoutHud);

            // Runs after SetContentView, because PrepareControls looks up views in the inflated
            // layout.
            PrepareControls();
        }
        // ===============================================================================================
        public override void OnBackPressed()
        {
            // Back presses go to the parent activity that hosts this menu.
            Parent.OnBackPressed();
        }
        // ===============================================================================================
        public void SetUser(User aUser)
        {
            // Unsubscribes from the previous user before switching, so the old User object stops
            // refreshing this menu. The handlers are then attached to aUser, which must not be
            // null.
            if (mUser != null)
            {
                mUser.onUserLogIn -= LoginChanged;
                mUser.onUserLogOut -= LoginChanged;
                mUser.onUserUpdated -= UserUpdated;
                mUser.onPointsAward -= PointsAwarded;
                mUser.onCoinsAward -= CoinsAwarded;
                mUser.onNewRank -= NewRank;
            }
            mUser = aUser;
            mUser.onUserLogIn += LoginChanged;
            mUser.onUserLogOut += LoginChanged;
            mUser.onUserUpdated += UserUpdated;
            mUser.onPointsAward += PointsAwarded;
            mUser.onCoinsAward += CoinsAwarded;
            mUser.onNewRank += NewRank;
            // The initial refresh for the new user runs on the UI thread.
            this.RunOnUiThread(() =>
            {
                SetupUser();
            });
        }
        // ===============================================================================================
        public void SetupUser()
        {
            // Logged in: shows logout and the user buttons, writes "First Last" as the name and
            // loads the avatar. Logged out: reverses the toggles, clears the name and image, and
            // resets progress to 0.
            if (mUser.IsLoggedIn())
            {
                linearLayoutMenuLogout.Visibility = ViewStates.Visible;
                linearLayoutMenuLogin.Visibility = ViewStates.Gone;

                linearLayoutUserButtonsContainer.Visibility = ViewStates.Visible;

                FindViewById<TextView>(Resource.Id.textViewUserName).Text = mUser.Firstname + " " + mUser.Lastname;

                // Picasso loads the avatar URL into the image view, scaled to fit inside it with
                // aspect ratio kept, using the main activity's base context.
                Square.Picasso.Picasso.With(MainActivity.INSTANCE.BaseContext)
                    .Load(ProjectMainActivity.GetImageUrl(mUser.Icon))
                    .Fit()
                    .CenterInside()
                    .Into(FindViewById<ImageView>(Resource.Id.imageViewUserImage));
            }
            else
            {
                linearLayoutMenuLogout.Visibility = ViewStates.Gone;
                linearLayoutMenuLogin.Visibility = ViewStates.Visible;

                linearLayoutUserButtonsContainer.Visibility = ViewStates.Gone;

                FindViewById<TextView>(Resource.Id.textViewUserName).Text = string.Empty;
                FindViewById<ImageView>(Resource.Id.imageViewUserImage).SetImageDrawable(null);

                this.SetProgress(0);
            }

            // The edit-account entry also follows the login state.
            ShowHideUser();
        }
        // ===============================================================================================
        private void textViewUserEdit_Click(object sender, EventArgs e)
        {
            // Each event handler raises its event only when a subscriber is attached.
            if (onViewAccount != null)
            {
                onViewAccount();
            }
        }
        // ===============================================================================================
        private void linearLayoutEditAccount_Click(object sender, EventArgs e)
        {
            if (onViewAccount != null)
            {
                onViewAccount();
            }
        }
        // ===============================================================================================
        private void linearLayoutMenuLogout_Click(object sender, EventArgs e)
        {
            if (onLogout != null)
            {
                onLogout();
            }
        }

        // ===============================================================================================
        private void linearLayoutMenuLogin_Click(object sender, EventArgs e)
        {
            if (onLogin != null)
            {
                onLogin();
            }
        }
        // ===============================================================================================
        private void linearLayoutPartnerships_Click(object sender, EventArgs e)
        {
            // Direct navigation paths are built as "/<menu element value>/<segment>", here the
            // resource list for "Partners".
            CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)MenuElements.ENMenuElement.LIST_RESOURCES + "/Partners");
        }
        // ===============================================================================================
        private void linearLayoutMenuFeatured_Click(object sender, EventArgs e)
        {
            // The home entry is handled by the app itself rather than by a path.
            CydeRio_App.INSTANCE.Hud_OnHome();
        }
        // ===============================================================================================
        private void linearLayoutMeditate_Click(object sender, EventArgs e)
        {
            CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)MenuElements.ENMenuElement.LIST_RESOURCES + "/700ci");
        }
        // ===============================================================================================
        private void linearLayoutMenuHelp_Click(object sender, EventArgs e)
        {
            // Opens the content whose id is configured as the help resource.
            CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)MenuElements.ENMenuElement.VIEW_CONTENT + "/" + Config.HELP_RESOURCE_ID);
        }
        // ===============================================================================================
        private void linearLayoutMenuGizmo_Click(object sender, EventArgs e)
        {
            CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)MenuElements.ENMenuElement.VIEW_LIST + "/Shake");
        }
        // ===============================================================================================
        private void linearLayoutMenuBadges_Click(object sender, EventArgs e)
        {
            CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)MenuElements.ENMenuElement.VIEW_LIST + "/Badges");
        }
        // ===============================================================================================
        private void linearLayoutAbout_Click(object sender, EventArgs e)
        {
            CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)MenuElements.ENMenuElement.VIEW_CONTENT + "/" + Config.ABOUT_PARTNER_ID);
        }
        // ===============================================================================================
        private void linearLayoutMenuStore_Click(object sender, EventArgs e)
        {
            if (onViewStore != null)
            {
                onViewStore();
            }
        }
        // ===============================================================================================
        private void linearLayoutMenuSearch_Click(object sender, EventArgs e)
        {
            if (onViewSearch != null)
            {
                onViewSearch();
            }
        }
        // ===============================================================================================
        private void PrepareControls()
        {
            // These three layouts are kept in fields because SetupUser toggles them on every login
            // change.
            linearLayoutMenuLogin = FindViewById<LinearLayout>(Resource.Id.linearLayoutMenuLogin);
            linearLayoutMenuLogout = FindViewById<LinearLayout>(Resource.Id.linearLayoutMenuLogout);
            linearLayoutUserButtonsContainer = FindViewById<LinearLayout>(Resource.Id.linearLayoutUserButtonsContainer);

            // Login and logout clicks become the onLogin and onLogout events.
            linearLayoutMenuLogin.Click += linearLayoutMenuLogin_Click;
            linearLayoutMenuLogout.Click += linearLayoutMenuLogout_Click;
            
            // Menu labels are filled from the Lang strings.
            FindViewById<TextView>(Resource.Id.textViewMenuItemMainText).SetText(Lang.MENU_BUTTON_HOME, TextView.BufferType.Normal);
            FindViewById<TextView>(Resource.Id.textViewMenuItemBadges).SetText(Lang.MENU_BUTTON_BADGES, TextView.BufferType.Normal);
            FindViewById<TextView>(Resource.Id.textViewMenuItemAboutText).SetText(Lang.MENU_BUTTON_ABOUT, TextView.BufferType.Normal);
            FindViewById<TextView>(Resource.Id.textViewMenuItemHelp).SetText(Lang.MENU_BUTTON_HELP, TextView.BufferType.Normal);
            FindViewById<TextView>(Resource.Id.textViewMenuItemGizmo).SetText(Lang.MENU_BUTTON_GIZMO, TextView.BufferType.Normal);

            // Home, gizmo, badges, about and help navigate directly; search, store and
            // edit-account raise events.
            FindViewById<LinearLayout>(Resource.Id.linearLayoutMenuFeatured).Click += linearLayoutMenuFeatured_Click;
            FindViewById<LinearLayout>(Resource.Id.linearLayoutMenuGizmo).Click += linearLayoutMenuGizmo_Click;
            FindViewById<LinearLayout>(Resource.Id.linearLayoutMenuBadges).Click += linearLayoutMenuBadges_Click;
            FindViewById<LinearLayout>(Resource.Id.linearLayoutAbout).Click += linearLayoutAbout_Click;
            FindViewById<LinearLayout>(Resource.Id.linearLayoutMenuHelp).Click += linearLayoutMenuHelp_Click;

            FindViewById<LinearLayout>(Resource.Id.linearLayoutMenuSearch).Click += linearLayoutMenuSearch_Click;
            FindViewById<LinearLayout>(Resource.Id.linearLayoutMenuStore).Click += linearLayoutMenuStore_Click;
            FindViewById<LinearLayout>(Resource.Id.linearLayoutEditAccount).Click += linearLayoutEditAccount_Click;

            FindViewById<LinearLayout>(Resource.Id.linearLayoutMeditate).Click += linearLayoutMeditate_Click;

            // Flag 0 asks for basic package info. The version line reads "Android Build
            // <VersionName> #<VersionCode>".
            PackageInfo packInfo = PackageManager.GetPackageInfo(PackageName, 0);

            FindViewById<TextView>(Resource.Id.textViewVersion).Text = "Android Build " + packInfo.VersionName + " #" + packInfo.VersionCode;

            // Fonts are applied last, once the labels are in place.
            SetLang();
        }
        // ===============================================================================================
        protected virtual void SetLang()
        {
            // Virtual, so a subclass can apply its own fonts. Here every menu label and the
            // support title get the shared semibold face.
            FindViewById<TextView>(Resource.Id.textViewMenuItemMainText).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
            FindViewById<TextView>(Resource.Id.textViewMenuItemGizmo).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
            FindViewById<TextView>(Resource.Id.textViewMenuItemBadges).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
            FindViewById<TextView>(Resource.Id.textViewTittleSupport).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
            FindViewById<TextView>(Resource.Id.textViewMenuItemAboutText).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
            FindViewById<TextView>(Resource.Id.textViewMenuItemHelp).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
            FindViewById<TextView>(Resource.Id.textViewMenuItemAccount).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
            FindViewById<TextView>(Resource.Id.textViewMenuItemSearch).Typeface = ProjectMainActivity.FONT_SEMIBOLD;
        }
        // ===============================================================================================
        private void ShowHideUser()
        {
            // The edit-account entry is shown only for a logged-in user.
            LinearLayout buttonEditAccount = FindViewById<LinearLayout>(Resource.Id.linearLayoutEditAccount);
            if (mUser.IsLoggedIn())
            {
                buttonEditAccount.Visibility = ViewStates.Visible;
            }
            else
            {
                buttonEditAccount.Visibility = ViewStates.Gone;
            }
        }
        // ===============================================================================================
        private void CoinsAwarded(User aUser, int points, int aType)
        {
            this.RunOnUiThread(() =>
            {
            });
        }
        // ===============================================================================================
        private void LoginChanged(User aUser)
        {
            // Handles both login and logout events, since SetupUser reads the current state in
            // either case.
            this.RunOnUiThread(() =>
            {
                SetupUser();
            });
        }
        // ===============================================================================================
        private void UserUpdated(User aUser)
        {
            // Profile updates re-run SetupUser, which refreshes the name and avatar.
            this.RunOnUiThread(() =>
            {
                SetupUser();
            });
        }
        // ===============================================================================================
        private void PointsAwarded(User aUser, int points, int aType)
        {
            this.RunOnUiThread(() =>
            {
            });
        }
        // ===============================================================================================
        private void NewRank(User aUser, int rank)
        {

        }
    }
}
