/*
 * Runs the notifications list. Enter builds the panel from a factory, sets tracking and the HUD
 * section, and wires the panel's view, clear and ad events. It then starts loading the
 * notifications and an ad through the services. Clearing shows a loading panel, calls the delete
 * service and, on success, runs the caller's clear callback; viewing a notification runs the
 * caller's view callback. The async replies check mPanel, so a reply that arrives after Exit does
 * not touch a panel.
 */
using System.Collections.Generic;

namespace CydeRio.Core
{
    public class NotificationsListState : MobileState
    {
        protected OnShowUi_ViewMyNotificationsPanel mCreatePanelDelegate;

        protected IViewMyNotificationsPanel mPanel;

        protected OnUserInput_Empty mOnClear;

        protected OnUserInput_SelectNotification mOnView;

        public NotificationsListState(OnShowUi_ViewMyNotificationsPanel aCreateScreen, OnUserInput_Empty aOnClear, OnUserInput_SelectNotification aOnView)
        {
            mCreatePanelDelegate = aCreateScreen;
            mOnClear = aOnClear;
            mOnView = aOnView;
        }

        public override void Enter()
        {
            mPanel = mCreatePanelDelegate();

            CydeRio_Tracker.TrackScreen(Lang.SECTIONHEADER_NOTIFICATIONS);
            // Unlike FeaturedState, this uses mHud with no null check, so SetDefaults must have
            // supplied a HUD.
            mHud.SetSection(Lang.SECTIONHEADER_NOTIFICATIONS);

            mPanel.onViewNotification += Notifications_OnView;
            mPanel.onClearNotifications += NotificationListPanel_OnClear;
            mPanel.onViewAd += NotificationListPanel_OnViewAd;

            LoadNotifications();
            LoadAd();
        }

        protected virtual void Notifications_OnView(Notification aNotification)
        {
            // Unsubscribes before calling out, so a second tap on the same panel does not trigger
            // a second view. Exit's later removal of the same handler then has no effect.
            mPanel.onViewNotification -= Notifications_OnView;

            if (mOnView != null)
            {
                mOnView(aNotification);
            }
        }

        public override void Exit()
        {
            mPanel.onViewNotification -= Notifications_OnView;
            mPanel.onClearNotifications -= NotificationListPanel_OnClear;
            mPanel.onViewAd -= NotificationListPanel_OnViewAd;
            // Only the panel and the clear callback are dropped here; mOnView stays set.
            mPanel = null;
            mOnClear = null;
        }

        public virtual void NotificationListPanel_OnViewAd(Ad aAd)
        {
            ClickAd(aAd);
        }

        public virtual void NotificationListPanel_OnClear()
        {
            ShowLoadingPanel("Clearing Notifications");
            // Any failure goes through the base OnError to the app.
            mServices.NotificationsDeleteUser(Notifications_OnCleared, OnError);
        }

        public virtual void Notifications_OnCleared(string aString)
        {
            ChangeLoadingPanel("Clear!");
            HideLoadingPanel();
            if (mOnClear != null)
            {
                // mOnClear is null after Exit, so a delete reply that arrives later runs no
                // callback.
                mOnClear();
            }
        }

        protected virtual void LoadNotifications()
        {
            ShowLoadingPanel("Loading Notifications");

            mServices.GetNotifications((List<Notification> aList) =>
            {
                // The loading panel is hidden even if the state has already left; only the panel
                // update is guarded.
                HideLoadingPanel();
                if (mPanel != null)
                {
                    mPanel.SetNotifications(aList);
                }
            }, OnError);
        }

        public override void OnReturnToApp()
        {
            base.OnReturnToApp();
            // The list is reloaded every time the app comes back, which shows the loading panel
            // again.
            LoadNotifications();
        }

        protected virtual void LoadAd()
        {
            // The ad request shows no loading panel. If mPanel is null after Exit, the reply is
            // discarded.
            mServices.GetAd((Ad aAd) =>
            {
                if (mPanel != null)
                {
                    mPanel.SetAd(aAd);
                }
            }, OnError);
        }
    }   
}
