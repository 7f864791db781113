/*
 * Shows one user's profile. Enter builds the panel through whichever create delegate the
 * constructor received, then either loads fuller user data or shows the passed user directly, and
 * subscribes to cancel, email and report. Emailing and reporting need the viewing user logged in;
 * otherwise the action is retried through the app's login prompt. A successful send closes the
 * flow, and Exit destroys the panel and clears references.
 */
namespace CydeRio.Core
{
	public class ViewUserFlow : UpdateableFlow
	{
		// Create and Destroy
		//------------------------------
		protected OnShowUI_ViewUser mCreatePanel;
		protected OnShowUI_ViewUserWithUser mCreatePanelWithUser;
		protected OnHideUI_UserPanel mDestroyPanel;
		
		// Model
		//------------------------------
		protected CydeRio_App mApp;
		protected CydeRio_Services mServices;
		
		// Data
		//------------------------------
		protected User mUser;
		protected User mViewingUser;
		
		/// <summary>
		/// Both stay -1 when no notification reason is given, which hides the report button in
		/// SetUser.
		/// </summary>
		protected int mReasonType;
		protected int mReasonLink;
		
		// View
		//------------------------------
		protected IViewUserPanel mViewUserPanel;
		/// <summary>
		/// Each constructor sets just one of the two create delegates; this one passes mUser to the
		/// panel when it is built.
		/// </summary>
		public ViewUserFlow(OnShowUI_ViewUserWithUser aCreatePanel, OnHideUI_UserPanel aDestroyPanel, 
			                  User aViewUser, User aViewingUser, 
			                  CydeRio_Defaults.NOTIFICATION_TYPE aReasonType, int aReasonLink,
			                  CydeRio_App aApp, 
			                  CydeRio_Services aServices)
		{
			mCreatePanelWithUser = aCreatePanel;
			mDestroyPanel = aDestroyPanel;
			mApp = aApp;
			mUser = aViewUser;
			mViewingUser = aViewingUser;
			mServices = aServices;
			
			mReasonType = (int)aReasonType;
			mReasonLink = aReasonLink;
			
		}
		public ViewUserFlow(OnShowUI_ViewUser aCreatePanel, OnHideUI_UserPanel aDestroyPanel, 
			                  User aViewUser, User aViewingUser, 
			                  CydeRio_Defaults.NOTIFICATION_TYPE aReasonType, int aReasonLink,
			                  CydeRio_App aApp, 
			                  CydeRio_Services aServices)
		{
			mCreatePanel = aCreatePanel;
			mDestroyPanel = aDestroyPanel;
			mApp = aApp;
			mUser = aViewUser;
			mViewingUser = aViewingUser;
			mServices = aServices;
			
			mReasonType = (int)aReasonType;
			mReasonLink = aReasonLink;
			
		}
		public ViewUserFlow(OnShowUI_ViewUser aCreatePanel, OnHideUI_UserPanel aDestroyPanel, 
			                  User aViewUser, User aViewingUser,
			                  CydeRio_App aApp, 
			                  CydeRio_Services aServices)
		{
			mCreatePanel = aCreatePanel;
			mDestroyPanel = aDestroyPanel;
			mApp = aApp;
			mUser = aViewUser;
			mViewingUser = aViewingUser;
			mServices = aServices;
			
			mReasonType = -1;
			mReasonLink = -1;
		}
		
		// Flow Setup
		//------------------------------
		public override void Enter() 
		{
			CydeRio_Tracker.TrackScreen("View User");

			if(mCreatePanel != null){
				mViewUserPanel = mCreatePanel();
			}else if(mCreatePanelWithUser != null){
				mViewUserPanel = mCreatePanelWithUser(mUser);
			}
			// Flags are compared with the text true. Complete data wins; else basic data loads
			// when detailed loading is on or the user has no first name, e.g. both flags false and
			// Firstname null loads basic data; else the passed user is shown as is.
			if(Config.LOADCOMPLETEUSERDATA == "true") LoadUserData(false);
			else if(Config.LOADDETAILEDUSERDATA == "true" || mUser.Firstname == null) LoadUserData(true);
			else SetUser();
			mViewUserPanel.onCancel += ViewUserPanel_OnCancel;
			mViewUserPanel.onEmailUser += ViewUserPanel_OnEmail;
			mViewUserPanel.onReportUser += ViewUserPanel_OnReport;
		}

		public virtual void SetUser()
		{
			mViewUserPanel.SetUser(mUser);
			if(mReasonType == -1){
				mViewUserPanel.SetReportButton(false);
			}else{
				mViewUserPanel.SetReportButton(true);
			}
		}
		public virtual void LoadUserData(bool aBasic)
		{
			// Uses the static INSTANCE objects rather than mApp and mServices; both callbacks end
			// in SetUser.
			CydeRio_App.INSTANCE.ShowLoadingPanel("Loading");
			if(aBasic) CydeRio_Services.INSTANCE.GetUserDataBasic(mUser.Id, LoadUserData_OnComplete, LoadUserData_OnError);
			else CydeRio_Services.INSTANCE.GetUserData(mUser.Id, LoadUserData_OnComplete, LoadUserData_OnError);
			
		}

		public virtual void LoadUserData_OnComplete(User aUser)
		{
			CydeRio_App.INSTANCE.HideLoadingPanel();

			// The loaded user replaces the passed one; on error the passed user is still shown.
			mUser = aUser;
			SetUser();
		}
		public virtual void LoadUserData_OnError(string aError)
		{
			CydeRio_App.INSTANCE.HideLoadingPanel();
			SetUser();
		}
		
		public override void Exit()
		{
			mDestroyPanel(mViewUserPanel);
			mViewUserPanel.onCancel -= ViewUserPanel_OnCancel;
			mViewUserPanel.onEmailUser -= ViewUserPanel_OnEmail;
			mViewUserPanel.onReportUser -= ViewUserPanel_OnReport;
			
			mCreatePanel = null;
			mDestroyPanel = null;
			mApp = null;
			mServices = null;
		}
		
		// Handling User Account
		//------------------------------
		public virtual void ViewUserPanel_OnCancel()
		{
			mController.RemoveFlow(this);
		}

			// Handling User Account
		//------------------------------
		public virtual void ViewUserPanel_OnEmail(int aId, string aMessage)
		{
			// A logged-out viewer is sent to login with a callback that reruns this handler with
			// the same id and message, so the login check repeats.
			if(mViewingUser.IsLoggedIn()) {
				mApp.ShowLoadingPanel("Sending Message");
				mServices.MessageUser(aId, aMessage, OnMessage_OnComplete, mApp.OnError);
			}else{
				mApp.RequireLogin(()=>{
					ViewUserPanel_OnEmail(aId,aMessage);
				});
			}
		}


		public virtual void ViewUserPanel_OnReport(int aId)
		{
			if(mViewingUser.IsLoggedIn()) {
				
				mApp.ShowLoadingPanel("Reporting User");
				// The report carries the reason type and link stored at construction, -1 for both
				// when none was given.
				mServices.ReportUser(aId, mReasonType, mReasonLink, OnMessage_OnComplete, mApp.OnError);
			}else{
				mApp.RequireLogin(()=>{
					ViewUserPanel_OnReport(aId);
				});
			}
		}


		public virtual void OnMessage_OnComplete(string aMessage)
		{
			mApp.ChangeLoadingPanel("Message Sent");
			mApp.HideLoadingPanel(3000);
			// Both email and report end here, closing the flow through the cancel handler.
			ViewUserPanel_OnCancel();
		}



	}
}
