/*
 * Builds a content-creation panel when the state is entered, passing it the bucket and tag lists
 * given to the constructor. The panel comes from a factory delegate supplied by the caller, so
 * mPanel is only set between Enter and Exit.
 */
using System.Collections.Generic;

namespace CydeRio.Core
{
    public class CreateContentState : MobileState
    {
        protected OnShowUI_CreateContentPanel mCreatePanelDelegate;

        protected ICreateContentPanel mPanel;

        protected int mLink;

        protected List<string> mBuckets;

        protected List<string> mTags;

        public CreateContentState(OnShowUI_CreateContentPanel aCreateScreen, List<string> aBuckets, List<string> aTags)
        {
            mCreatePanelDelegate = aCreateScreen;
            mBuckets = aBuckets;
            mTags = aTags;
        }

        public override void Enter()
        {
            CreatePanel();
        }

        public override void Exit()
        {
            // Exit clears the buckets, the panel and the factory, but leaves mTags set.
            mBuckets = null;
            mPanel = null;
            mCreatePanelDelegate = null;
        }

        /// <summary>
        /// Virtual, so a subclass can override how the panel is obtained. The returned panel is
        /// kept for the lifetime of the state.
        /// </summary>
        protected virtual void CreatePanel()
        {
            mPanel = mCreatePanelDelegate(mBuckets, mTags);
        }

        public override void OnReturnToApp()
        {
            base.OnReturnToApp();
        }

        public override void OnNotificationReceived(Notification aNotification)
        {
            base.OnNotificationReceived(aNotification);
        }

        
    }
}
