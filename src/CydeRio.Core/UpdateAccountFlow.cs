/*
 * Runs the account page as a flow: Enter makes the panel through the create delegate, fills it
 * from mApp.currentUser and subscribes to its update, photo and merge events, and Exit
 * unsubscribes the same three. Each event shows a loading panel and then calls the matching
 * mServices method with a success callback and an error callback. Success saves the returned user
 * and redraws the panel, while an error shows the reason. mPanel is shared by all of these
 * methods, so Enter has to run before Exit or any callback.
 */
namespace CydeRio.Core
{
    // Drives the account page: saves the edited account and the new photo. The page has no hide
    // delegate (it is a page), so the flow lasts until the next account page replaces it.
    public class UpdateAccountFlow : UpdateableFlow
    {
        protected OnShowUI_UpdateUserPanel mCreatePanel;
        protected CydeRio_App mApp;
        protected CydeRio_Services mServices;
        protected IUpdateUserPanel mPanel;

        public UpdateAccountFlow(OnShowUI_UpdateUserPanel aCreatePanel, CydeRio_App aApp, CydeRio_Services aServices)
        {
            mCreatePanel = aCreatePanel;
            mApp = aApp;
            mServices = aServices;
        }

        public override void Enter()
        {
            CydeRio_Tracker.TrackScreen("My Account");
            mPanel = mCreatePanel();
            mPanel.SetUser(mApp.currentUser);
            mPanel.onUpdateUser += Panel_OnUpdateUser;
            mPanel.onTakePicture += Panel_OnTakePicture;
            mPanel.onMergeWithFacebook += Panel_OnMergeWithFacebook;
        }

        public override void Exit()
        {
            mPanel.onUpdateUser -= Panel_OnUpdateUser;
            mPanel.onTakePicture -= Panel_OnTakePicture;
            mPanel.onMergeWithFacebook -= Panel_OnMergeWithFacebook;
        }

        public virtual void Panel_OnUpdateUser(string aFirstname, string aLastname, string aEmail, string aZip, string aUsername, string aPassword, string aReceiveReplyToNotifications, System.Collections.Generic.Dictionary<int, string> aDimensions)
        {
            mApp.ShowLoadingPanel("Updating Account");
            // The typed password is sent with the current user's stored PasswordMD5, and the
            // callbacks passed here replace the loading text and hide it.
            mServices.UpdateAccount(aFirstname, aLastname, aEmail, aZip, aPassword, mApp.currentUser.PasswordMD5, aReceiveReplyToNotifications, OnUpdate_OnComplete, OnUpdate_OnError);
        }

        public virtual void Panel_OnTakePicture(byte[] aImage)
        {
            mApp.ShowLoadingPanel("Uploading Photo");
            mServices.UploadUserImage(aImage, OnUpload_OnComplete, OnUpdate_OnError);
        }

        // A new photo redraws only the photo, so what the person has typed stays on the page.
        public virtual void OnUpload_OnComplete(User aUser)
        {
            mApp.ChangeAndHideLoadingPanel("Account Updated", 1000);
            mApp.SaveUser(aUser);
            mPanel.SetUserIcon(aUser);
        }

        public virtual void Panel_OnMergeWithFacebook(string aToken)
        {
            mApp.ShowLoadingPanel("Connecting");
            // The merge reuses OnUpdate_OnComplete, so unlike a photo upload it redraws every
            // field from the returned user.
            mServices.MergeWithFacebook(aToken, OnUpdate_OnComplete, OnUpdate_OnError);
        }

        public virtual void OnUpdate_OnComplete(User aUser)
        {
            mApp.ChangeAndHideLoadingPanel("Account Updated", 1000);
            mApp.SaveUser(aUser);
            mPanel.SetUser(aUser);
            mPanel.SetUserIcon(aUser);
        }

        public virtual void OnUpdate_OnError(string aReason)
        {
            // Error text stays up for 3000, where success text stays for 1000.
            mApp.ChangeAndHideLoadingPanel(aReason, 3000);
        }

        public override bool RemoveFlowCopies(UpdateableFlow aFlow)
        {
            // Returns true for any UpdateAccountFlow, whatever it holds, so every account flow
            // counts as a copy of another.
            return aFlow is UpdateAccountFlow;
        }
    }
}
