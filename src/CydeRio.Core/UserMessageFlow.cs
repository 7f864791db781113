/*
 * Shows one UserMessage in a panel. Enter creates the panel for the message, fills it and listens
 * for its close event, and closing asks mController to remove this flow. Exit unsubscribes and,
 * when a hide delegate was given, passes the panel to it.
 */
namespace CydeRio.Core
{
    public class UserMessageFlow : UpdateableFlow
    {
        protected OnShowUI_UserMessage mCreatePanel;
        protected OnHideUI_UserMessage mDestroyPanel;
        protected UserMessage mMessage;
        protected IUserMessagePanel mPanel;

        public UserMessageFlow(OnShowUI_UserMessage aCreatePanel, OnHideUI_UserMessage aDestroyPanel, UserMessage aMessage)
        {
            mCreatePanel = aCreatePanel;
            mDestroyPanel = aDestroyPanel;
            mMessage = aMessage;
        }

        public override void Enter()
        {
            mPanel = mCreatePanel(mMessage);
            mPanel.SetUserMessage(mMessage);
            mPanel.onCloseMessage += Panel_OnClose;
        }

        public override void Exit()
        {
            mPanel.onCloseMessage -= Panel_OnClose;
            if (mDestroyPanel != null) mDestroyPanel(mPanel);
        }

        public virtual void Panel_OnClose()
        {
            mController.RemoveFlow(this);
        }
    }
}
