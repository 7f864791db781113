/*
 * Wraps the level-up panel as a flow: Enter builds it through the show delegate and sets the
 * level, and Exit unsubscribes both handlers and passes the panel to the hide delegate if one is
 * set. Both close and store remove the flow.
 */
namespace CydeRio.Core
{
    // Tells the user of a new level; "store" opens the rewards store.
    public class LevelUpFlow : UpdateableFlow
    {
        protected OnShowUI_ShowLevelUp mCreatePanel;
        protected OnHideUI_LevelUpPanel mDestroyPanel;
        protected int mLevel;
        protected CydeRio_App mApp;
        protected ILevelUpPanel mPanel;

        public LevelUpFlow(OnShowUI_ShowLevelUp aCreatePanel, OnHideUI_LevelUpPanel aDestroyPanel, int aLevel, CydeRio_App aApp)
        {
            mCreatePanel = aCreatePanel;
            mDestroyPanel = aDestroyPanel;
            mLevel = aLevel;
            mApp = aApp;
        }

        public override void Enter()
        {
            mPanel = mCreatePanel();
            mPanel.SetLevel(mLevel);
            mPanel.onClose += Panel_OnClose;
            mPanel.onStore += Panel_OnStore;
        }

        public override void Exit()
        {
            mPanel.onClose -= Panel_OnClose;
            mPanel.onStore -= Panel_OnStore;
            if (mDestroyPanel != null) mDestroyPanel(mPanel);
        }

        public virtual void Panel_OnClose()
        {
            mController.RemoveFlow(this);
        }

        public virtual void Panel_OnStore()
        {
            // The flow is removed first; the store page is then opened with its page-type number
            // as the path.
            mController.RemoveFlow(this);
            mApp.NavigateToUrl("/" + (int)PageTypes.STORE);
        }

        public override bool RemoveFlowCopies(UpdateableFlow aFlow)
        {
            // Any other LevelUpFlow counts as a copy of this one.
            return aFlow is LevelUpFlow;
        }
    }
}
