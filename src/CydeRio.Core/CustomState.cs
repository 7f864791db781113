/*
 * Builds a custom panel through a factory delegate on entry, then hands the panel the same two
 * optional strings and name/value parameters through LoadCustom. The constructor stores these
 * inputs and Exit releases all of them. OnReturnToApp forwards to the panel, so it expects to run
 * between Enter and Exit, while mCustomPanel is set.
 */
using System.Collections.Specialized;

namespace CydeRio.Core
{
    public class CustomState : MobileState
    {
        protected OnShowUI_CustomPanel mCreatePanelDelegate;

        protected ICustomPanel mCustomPanel;

        protected string mString1;
        protected string mString2;

        protected NameValueCollection mNameValues;

        public CustomState(OnShowUI_CustomPanel aCreateScreen, string aStringOpt1, string aStringOpt2, NameValueCollection lastParams)
        {
            mCreatePanelDelegate = aCreateScreen;
            mString1 = aStringOpt1;
            mString2 = aStringOpt2;
            mNameValues = lastParams;
        }

        public override void Enter()
        {
            // The factory gets the same three values that LoadCustom receives on the next line. A
            // null panel from the factory would throw on that call.
            mCustomPanel = mCreatePanelDelegate(mString1, mString2, mNameValues);
            mCustomPanel.LoadCustom(mString1, mString2, mNameValues);
        }


        public override void Exit()
        {
            mCreatePanelDelegate = null;
            mCustomPanel = null;
            mString1 = null;
            mString2 = null;
            mNameValues = null;
        }

        public override void OnReturnToApp()
        {
            base.OnReturnToApp();
            mCustomPanel.OnReturnToApp();
        }

    }
}
