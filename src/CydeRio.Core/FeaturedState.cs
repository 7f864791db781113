/*
 * Drives the featured screen. On entry it records a screen view, builds the panel through a
 * factory delegate, subscribes to the panel's ad taps, labels the HUD section and asks the panel
 * to load. Ad taps go to the base ClickAd for tracking. Exit unsubscribes before dropping the
 * panel, so the old panel no longer calls into this state.
 */
namespace CydeRio.Core
{
    public class FeaturedState : MobileState
    {
        protected OnShowUI_FeaturedPanel mCreatePanelDelegate;

        protected IFeaturedPanel mFeaturedPanel;

        public FeaturedState(OnShowUI_FeaturedPanel aCreateScreen)
        {
            mCreatePanelDelegate = aCreateScreen;
        }

        public override void Enter()
        {
            CydeRio_Tracker.TrackScreen(Lang.SECTIONHEADER_FEATURED);
            mFeaturedPanel = mCreatePanelDelegate();
            mFeaturedPanel.onViewAd += FeaturedPanel_OnViewAd;

            // mHud is set only by SetDefaults. The null check lets the screen run without a HUD.
            if (mHud != null)
                mHud.SetSection(Lang.SECTIONHEADER_FEATURED);
            
            mFeaturedPanel.LoadFeatured();
        }

        public override void Exit()
        {
            if (mFeaturedPanel != null)
            {
                mFeaturedPanel.onViewAd -= FeaturedPanel_OnViewAd;
                mFeaturedPanel = null;
                mCreatePanelDelegate = null;
            }
        }

        public override void OnReturnToApp()
        {
            base.OnReturnToApp();
            mFeaturedPanel.OnReturnToApp();
        }

        public virtual void FeaturedPanel_OnViewAd(Ad aAd)
        {
            ClickAd(aAd);
        }
    }
}
