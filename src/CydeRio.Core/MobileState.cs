/*
 * Base for the app's screen states. It holds the shared app, user, services, HUD and
 * synchronization context, which SetDefaults injects after the parameterless constructor runs.
 * Most helpers forward straight to mApp, so calling them before SetDefaults dereferences null. The
 * notification and return-to-app hooks are empty virtual defaults; the states shown here override
 * them and call the base version first.
 */
using System;
using System.Threading;
using Newtonsoft.Json;

namespace CydeRio.Core
{
    public class MobileState : UpdateableState
    {
        protected User mUser;

        protected CydeRio_Services mServices;

        protected SynchronizationContext mSyncContext;

        protected CydeRio_App mApp;
        /// <summary>
        /// Alias of mApp, so both names reach the same object.
        /// </summary>
        protected CydeRio_App mApplication { get { return mApp; } }

        protected IHud mHud;

        public MobileState()
        {
            
        }

        /// <summary>
        /// Runs separately from construction. aTopNav becomes mHud, which subclasses use to set the
        /// section title.
        /// </summary>
        public void SetDefaults(CydeRio_App aApp, User aUser, CydeRio_Services aServices, IHud aTopNav, SynchronizationContext aSyncContext)
        {
            mUser = aUser;
            mApp = aApp;
            mServices = aServices;
            mSyncContext = aSyncContext;
            mHud = aTopNav;
        }

        public virtual void OnNotificationReceived(Notification aNotification)
        {
            // do nothing.
        }

        public virtual void OnReturnToApp()
        {
            // do nothing.
        }

        public virtual void OnError(string aReason)
        {
            mApp.OnError(aReason);
        }

        public virtual void HideLoadingPanel()
        {
            mApp.HideLoadingPanel();
        }

        public virtual void ShowLoadingPanel(string aReason)
        {
            mApp.ShowLoadingPanel(aReason);
        }

        public virtual void HideLoadingPanel(int aDelay)
        {
            mApp.HideLoadingPanel(aDelay);
        }

        public virtual void ChangeLoadingPanel(string aReason)
        {
            mApp.ChangeLoadingPanel(aReason);
        }

        public virtual void ViewRelated(CydeRio_Defaults.NOTIFICATION_TYPE aType, int aLink)
        {
            // The type is tracked in string form by concatenating it with an empty string, and
            // aLink is turned into a string the same way for NavigateTo. Navigation goes through
            // the static CydeRio_App.INSTANCE rather than mApp, so it does not depend on
            // SetDefaults.
            CydeRio_Tracker.TrackEvent("Interaction", "View Related", "" + aType);
            CydeRio_App.INSTANCE.NavigateTo(aType, aLink + "");
        }


        public virtual void RequireLogin(System.Action aOnComplete)
        {
            mApp.RequireLogin(aOnComplete);
        }

        public virtual void PurchaseItem(StoreItem aItem, OnUserInput_SelectStoreItem aOnPurchaseItem, OnUserInput_Empty aOnCancel)
        {
            mApp.PurchaseItem(aItem, aOnPurchaseItem, aOnCancel);
        }

        public virtual void ClickAd(Ad aAd)
        {
            // Only records a tracking event labelled with the ad's link; subclasses send their
            // panels' ad taps here. A null aAd throws when Link is read.
            CydeRio_Tracker.TrackEvent("Ad", "View Featured Banner " + aAd.Link, "Tap");
        }

        /// <summary>
        /// Empty by default, so sharing does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void OnShare(Content aContent)
        {
        }

        public virtual void ViewUser(User aUser, CydeRio_Defaults.NOTIFICATION_TYPE aType, int aLink)
        {
            mApp.ViewUser(aUser, aType, aLink);
        }

        public virtual void ShowIFrame(string aUrl)
        {
            mApp.ShowIFrame(aUrl);
        }
    }
}
