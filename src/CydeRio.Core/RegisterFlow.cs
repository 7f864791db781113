/*
 * Runs the registration screen: Enter builds the panel through a delegate and listens for register
 * and cancel, and Exit unhooks both and destroys the panel. Registering shows a loading panel and
 * calls the account service; success reports through mOnLoginComplete, handing it the stored login
 * action, and then removes the flow, while failure only shows the reason.
 */
using System;
using System.Collections.Generic;

namespace CydeRio.Core
{
	public class RegisterFlow : UpdateableFlow
	{
		// Create and Destroy
		//------------------------------
		public OnShowUI_RegisterPanel mCreatePanel;
		public OnHideUI_RegisterPanel mDestroyPanel;
		
		// Callback
		protected System.Action mOnLoginAction;
		protected OnUserInput_SelectAction mOnLoginComplete;
		
		// Model
		//------------------------------
		protected CydeRio_App mApp;
		protected CydeRio_Services mServices;

		// View
		//------------------------------
		protected IRegisterPanel mPanel;

		public RegisterFlow(OnShowUI_RegisterPanel aCreatePanel, OnHideUI_RegisterPanel aDestroyPanel, OnUserInput_SelectAction aOnLoginComplete, System.Action aOnLoginAction, CydeRio_App aApp, CydeRio_Services aServices)
		{
			mCreatePanel = aCreatePanel;
			mDestroyPanel = aDestroyPanel;
			mOnLoginComplete = aOnLoginComplete;
			mOnLoginAction = aOnLoginAction;
			mApp = aApp;
			mServices = aServices;
		}

		// Flow Setup
		//------------------------------
		public override void Enter() 
		{
			CydeRio_Tracker.TrackScreen("Register");
			mPanel = mCreatePanel();
			mPanel.onRegister += OnRegister_OnRegister;
			mPanel.onCancel += OnRegister_OnCancel;
		}
		
		public override void Exit()
		{
			mPanel.onRegister -= OnRegister_OnRegister;
			mPanel.onCancel -= OnRegister_OnCancel;
			mDestroyPanel(mPanel);
		}
		
		// Handling User Account
		//------------------------------
		public virtual void OnRegister_OnRegister(string aFirstname, string aLastname, string aEmail, string aZip, string aUsername, string aPassword, string aDateOfBirth, string aGender, string aReceiveEmail, Dictionary<int, string> aDimensions)
		{

			mApp.ShowLoadingPanel("Creating");
			// CreateAccount takes its values in a different order from the panel event: password
			// before zip, gender before date of birth.
			mServices.CreateAccount(aFirstname, aLastname, aEmail, aPassword, aZip, aGender, aDateOfBirth, aDimensions, OnRegister_OnComplete, OnRegister_OnError);
		}

		// Handle error
		public virtual void OnRegister_OnError(string aReason)
		{
			// Failure keeps the flow and panel open so the form can be submitted again.
			mApp.ChangeLoadingPanel(aReason);
			mApp.HideLoadingPanel(3000);
		}

		public virtual void OnRegister_OnComplete(User aUser)
		{
			
			Console.WriteLine("OnRegister_OnComplete");
			CydeRio_Tracker.TrackEvent("User","Register Complete", "Tap");

			mApp.ChangeLoadingPanel("Complete");
			mApp.HideLoadingPanel();
			// The callback runs before RemoveFlow, whose Exit unhooks and destroys the panel.
			if(mOnLoginComplete != null) mOnLoginComplete(mOnLoginAction);
			mController.RemoveFlow(this);
		}

		// Close Dialog
		//------------------------------
		public virtual void OnRegister_OnCancel(){
			CydeRio_Tracker.TrackEvent("User","Register Cancel", "Tap");
			mController.RemoveFlow(this);
		}
	}
}
