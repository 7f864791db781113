/*
 * Shows a URL in an iframe panel: Enter builds the panel through a delegate, gives it the URL with
 * page- and URL-change callbacks, and waits for close, which removes the flow. Exit destroys the
 * panel, tells the app the iframe was hidden and clears references.
 */
namespace CydeRio.Core
{
	public class ShowIFrameFlow : UpdateableFlow
	{
		// Create and Destroy
		//------------------------------
		protected OnShowUI_IFramePanel mCreatePanel;
		protected OnHideUI_IFramePanel mDestroyPanel;
		
		// Model
		//------------------------------
		protected CydeRio_App mApp;
		protected CydeRio_Services mServices;
		
		// Data
		//------------------------------
		protected string mUrl;
		protected OnUserInput_SelectString mOnChangePage;
		protected OnUserInput_SelectString mOnChangeUrl;

		// View
		//------------------------------
		protected IIframePanel mIFramePanel;
		
		public ShowIFrameFlow(OnShowUI_IFramePanel aCreatePanel, OnHideUI_IFramePanel aDestroyPanel,
			                    string aUrl,
			                    CydeRio_App aApp, 
			                    CydeRio_Services aServices,
			                    OnUserInput_SelectString aOnComplete)
		{
			mCreatePanel = aCreatePanel;
			mDestroyPanel = aDestroyPanel;
			mApp = aApp;
			mServices = aServices;
			mUrl = aUrl;
			// The completion callback becomes the panel's page-change callback; mOnChangeUrl stays
			// null with this constructor.
			mOnChangePage = aOnComplete;
			
		}
		
		public ShowIFrameFlow(OnShowUI_IFramePanel aCreatePanel, OnHideUI_IFramePanel aDestroyPanel,
			                    string aUrl,
			                    CydeRio_App aApp, 
			                    CydeRio_Services aServices,
			                    OnUserInput_SelectString aOnComplete,
			                    OnUserInput_SelectString aOnChangeUrl)
		{
			mCreatePanel = aCreatePanel;
			mDestroyPanel = aDestroyPanel;
			mApp = aApp;
			mServices = aServices;
			mUrl = aUrl;
			mOnChangePage = aOnComplete;
			mOnChangeUrl = aOnChangeUrl;
			
		}
		
		// Flow Setup
		//------------------------------
		public override void Enter()
		{
			CydeRio_Tracker.TrackScreen("View IFrame "+ mUrl);
			mIFramePanel = mCreatePanel();
			mIFramePanel.SetUrl(mUrl, mOnChangePage, mOnChangeUrl);
			mIFramePanel.onClose += Panel_OnClose;
		}
		
		public override void Exit()
		{
			// Exit destroys the panel, notifies the app, then unhooks close; once mCreatePanel is
			// cleared, calling Enter on this instance again would fail.
			mDestroyPanel(mIFramePanel);
			mApp.IFrameWasHidden();
			mIFramePanel.onClose -= Panel_OnClose;
			
			mCreatePanel = null;
			mDestroyPanel = null;
			mApp = null;
			mServices = null;
		}
		
		public virtual void Panel_OnClose(){
			
			mController.RemoveFlow(this);
		}
	}
}
