/*
 * Shows the help panel as a flow: Enter tracks the screen, builds the panel through the show
 * delegate and listens for its close, which removes the flow; Exit unsubscribes and passes the
 * panel to the hide delegate if one is set.
 */
namespace CydeRio.Core
{
    public class HelpFlow : UpdateableFlow
    {
        protected OnShowUI_ShowHelp mCreatePanel;
        protected OnHideUI_HelpPanel mDestroyPanel;
        protected IHelpPanel mPanel;

        public HelpFlow(OnShowUI_ShowHelp aCreatePanel, OnHideUI_HelpPanel aDestroyPanel)
        {
            mCreatePanel = aCreatePanel;
            mDestroyPanel = aDestroyPanel;
        }

        public override void Enter()
        {
            CydeRio_Tracker.TrackScreen("Help");
            mPanel = mCreatePanel();
            mPanel.onClose += Panel_OnClose;
        }

        public override void Exit()
        {
            mPanel.onClose -= Panel_OnClose;
            if (mDestroyPanel != null) mDestroyPanel(mPanel);
        }

        public virtual void Panel_OnClose()
        {
            mController.RemoveFlow(this);
        }

        public override bool RemoveFlowCopies(UpdateableFlow aFlow)
        {
            return aFlow is HelpFlow;
        }
    }
}
