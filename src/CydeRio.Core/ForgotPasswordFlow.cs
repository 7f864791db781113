/*
 * Runs the password reset as a flow: Enter builds the panel through the show delegate, fills in
 * the email and subscribes to its reset and cancel events, and Exit unsubscribes and hands the
 * panel to the hide delegate if one is set. A reset shows a loading panel and calls the services.
 * On success the message is shown and the flow removed, while an error only shows the reason,
 * leaving the panel open for another try.
 */
namespace CydeRio.Core
{
    public class ForgotPasswordFlow : UpdateableFlow
    {
        protected OnShowUi_ForgotPasswordPanel mCreatePanel;
        protected OnHideUI_ForgotPasswordPanel mDestroyPanel;
        protected string mEmail;
        protected CydeRio_App mApp;
        protected CydeRio_Services mServices;
        protected IForgotPasswordPanel mPanel;

        public ForgotPasswordFlow(OnShowUi_ForgotPasswordPanel aCreatePanel, OnHideUI_ForgotPasswordPanel aDestroyPanel, string aEmail, CydeRio_App aApp, CydeRio_Services aServices)
        {
            mCreatePanel = aCreatePanel;
            mDestroyPanel = aDestroyPanel;
            mEmail = aEmail;
            mApp = aApp;
            mServices = aServices;
        }

        public override void Enter()
        {
            CydeRio_Tracker.TrackScreen("Forgot Password");
            mPanel = mCreatePanel();
            mPanel.SetEmail(mEmail);
            mPanel.onResetWithEmail += Panel_OnReset;
            mPanel.onCancel += Panel_OnCancel;
        }

        public override void Exit()
        {
            mPanel.onResetWithEmail -= Panel_OnReset;
            mPanel.onCancel -= Panel_OnCancel;
            if (mDestroyPanel != null) mDestroyPanel(mPanel);
        }

        public virtual void Panel_OnReset(string aEmail)
        {
            mApp.ShowLoadingPanel("Resetting Password");
            mServices.ResetPassword(aEmail, OnReset_OnComplete, OnReset_OnError);
        }

        public virtual void OnReset_OnComplete(string aMessage)
        {
            mApp.ChangeAndHideLoadingPanel(aMessage, 3000);
            mController.RemoveFlow(this);
        }

        public virtual void OnReset_OnError(string aReason)
        {
            mApp.ChangeAndHideLoadingPanel(aReason, 3000);
        }

        public virtual void Panel_OnCancel()
        {
            mController.RemoveFlow(this);
        }

        /// <summary>
        /// Any other ForgotPasswordFlow counts as a copy of this one.
        /// </summary>
        public override bool RemoveFlowCopies(UpdateableFlow aFlow)
        {
            return aFlow is ForgotPasswordFlow;
        }
    }
}
