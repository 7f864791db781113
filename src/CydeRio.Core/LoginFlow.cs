/*
 * Drives the login panel as a flow: Enter builds it and subscribes to five events, and Exit
 * removes those same handlers and passes the panel to the hide delegate if one is set. Both login
 * paths share the completion and error handlers. A success removes the flow before the app's
 * OnLoginComplete receives the pending action.
 */
namespace CydeRio.Core
{
    // Shows the login panel and signs the user in; after a login (or an account made through
    // the register panel) it runs the action that needed the signed-in user.
    public class LoginFlow : UpdateableFlow
    {
        protected OnShowUI_LoginPanel mCreatePanel;
        protected OnHideUI_LoginPanel mDestroyPanel;
        protected System.Action mOnLoginAction;
        protected CydeRio_App mApp;
        protected CydeRio_Services mServices;
        protected ILoginPanel mPanel;

        public LoginFlow(OnShowUI_LoginPanel aCreatePanel, OnHideUI_LoginPanel aDestroyPanel, System.Action aOnLoginAction, CydeRio_App aApp, CydeRio_Services aServices)
        {
            mCreatePanel = aCreatePanel;
            mDestroyPanel = aDestroyPanel;
            mOnLoginAction = aOnLoginAction;
            mApp = aApp;
            mServices = aServices;
        }

        public override void Enter()
        {
            CydeRio_Tracker.TrackScreen("Login");
            mPanel = mCreatePanel();
            mPanel.onLogin += Panel_OnLogin;
            mPanel.onLoginWithFacebook += Panel_OnLoginWithFacebook;
            mPanel.onForgotPassword += Panel_OnForgotPassword;
            mPanel.onRegister += Panel_OnRegister;
            mPanel.onCancel += Panel_OnCancel;
        }

        public override void Exit()
        {
            mPanel.onLogin -= Panel_OnLogin;
            mPanel.onLoginWithFacebook -= Panel_OnLoginWithFacebook;
            mPanel.onForgotPassword -= Panel_OnForgotPassword;
            mPanel.onRegister -= Panel_OnRegister;
            mPanel.onCancel -= Panel_OnCancel;
            if (mDestroyPanel != null) mDestroyPanel(mPanel);
        }

        public virtual void Panel_OnLogin(string aUsername, string aPassword)
        {
            mApp.ShowLoadingPanel("Logging In");
            mServices.Login(aUsername, aPassword, OnLogin_OnComplete, OnLogin_OnError);
        }

        public virtual void Panel_OnLoginWithFacebook(string aToken)
        {
            mApp.ShowLoadingPanel("Logging In");
            mServices.LoginWithFacebook(aToken, OnLogin_OnComplete, OnLogin_OnError);
        }

        public virtual void OnLogin_OnComplete(User aUser)
        {
            CydeRio_Tracker.TrackEvent("User", "Login Complete", "Tap");
            mApp.HideLoadingPanel();
            mController.RemoveFlow(this);
            mApp.OnLoginComplete(mOnLoginAction);
        }

        /// <summary>
        /// An error keeps the flow and panel open; the reason replaces the loading text and hides
        /// after a delay of 3000.
        /// </summary>
        public virtual void OnLogin_OnError(string aReason)
        {
            mApp.ChangeLoadingPanel(aReason);
            mApp.HideLoadingPanel(3000);
        }

        public virtual void Panel_OnForgotPassword(string aEmail)
        {
            // The reset flow is added without removing this one, so the login flow is still there
            // under it.
            mController.AddFlow(new ForgotPasswordFlow(mApp.ShowForgotPasswordPanelDelegate, mApp.HideForgotPasswordPanelDelegate, aEmail, mApp, mServices), true);
        }

        public virtual void Panel_OnRegister()
        {
            // The controller is held locally because this flow is removed first; the register flow
            // gets the same pending action and OnLoginComplete, so a new account continues like a
            // login.
            FlowController lController = mController;
            lController.RemoveFlow(this);
            lController.AddFlow(new RegisterFlow(mApp.ShowRegisterPanelDelegate, mApp.HideRegisterPanelDelegate, mApp.OnLoginComplete, mOnLoginAction, mApp, mServices), true);
        }

        public virtual void Panel_OnCancel()
        {
            CydeRio_Tracker.TrackEvent("User", "Login Cancel", "Tap");
            mController.RemoveFlow(this);
        }

        public override bool RemoveFlowCopies(UpdateableFlow aFlow)
        {
            // A login or register flow counts as a copy, so the two are treated as the same flow.
            return aFlow is LoginFlow || aFlow is RegisterFlow;
        }
    }
}
