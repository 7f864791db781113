/*
 * Full-screen help activity that pages through help screens in a swipeable pager and raises
 * onClose when the user is done. SetHelpScreens turns each screen id into a string and builds an
 * adapter that creates one HelpFragment per string. Scroll events show the done button on the last
 * page and hide it elsewhere. The done button, the back key and CloseHelp all end in onClose, so
 * the owner of this panel decides how to dismiss it.
 */
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Webkit;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V4.View;

using System.Collections.Generic;

using CydeRio;
using System;
using Android.Content;
using BrateLin.Adapters;
using CydeRio.Core;
using BrateLin;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myCBN")]
    public class HelpPanel : FragmentActivity, IHelpPanel, IBackablePopup
    {
        public event OnUserInput_Empty onClose;

        protected const int CLOSEBUTTON = 10;
        protected const int SCROLLVIEW = 20;
        protected const int PAGECONTROL = 30;
        protected const int CLOSEBUTTONCONTAINER = 40;

        protected int mPage;
        protected List<string> mHelpImageBundleNames;

        SwipeableViewPager mViewPager;
        StringFragmentAdapter mViewPagerAdapter;

        LinearLayout mDoneButton;
        protected List<int> mHelpScreenIds;

        /// <summary>
        /// Returns true only when an onClose handler exists and has been run, so without a handler
        /// the back press is left for the caller to handle.
        /// </summary>
        public bool OnBackPressedInPopup()
        {
            if (onClose != null)
            {
                onClose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs on every scroll event; it reads mHelpImageBundleNames, so SetHelpScreens must have
        /// run before the pager can scroll. With three screens, index 2 shows the done button and
        /// indexes 0 and 1 hide it.
        /// </summary>
        protected void OnScroll(object sender, ViewPager.PageScrolledEventArgs e)
        {
            if (mViewPager.CurrentItem == mHelpImageBundleNames.Count - 1)
            {
                OnReachedEnd();
            }
            else
            {
                mDoneButton.Visibility = ViewStates.Gone;
            }
        }

        void OnClosePressed(object sender, System.EventArgs e)
        {
            if (onClose != null)
            {
                onClose();
            }
        }

        /// <summary>
        /// Layout inflation and SetupUI run together on the UI thread, so the tagged views exist
        /// before their handlers are attached.
        /// </summary>
        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                base.SetContentView(layoutResID);
                SetupUI();
            });
        }

        protected virtual void SetupUI()
        {
            mDoneButton = Utils.CastedViewWithTag<LinearLayout>(this, HelpPanel.CLOSEBUTTON);
            mDoneButton.Click += OnClosePressed;
            mViewPager = Utils.CastedViewWithTag<SwipeableViewPager>(this, HelpPanel.SCROLLVIEW);
            mViewPager.PageScrolled += OnScroll;
        }

        /// <summary>
        /// Each screen id becomes its decimal string, so [3, 7] gives "3" and "7"; the adapter is
        /// built on the UI thread and needs mViewPager, so SetupUI must already have run.
        /// </summary>
        public virtual void SetHelpScreens(List<int> aHelpScreens)
        {
            mHelpImageBundleNames = new List<string>();

            for (int i = 0; i < aHelpScreens.Count; i++)
            {
                mHelpImageBundleNames.Add(aHelpScreens[i] + "");
            }

            CydeRio_Tools.RunOnUIThread(() =>
            {
                mViewPagerAdapter = new StringFragmentAdapter(typeof(HelpFragment), mHelpImageBundleNames, SupportFragmentManager);
                mViewPager.Adapter = mViewPagerAdapter;
            });
        }

        public virtual void OnReachedEnd()
        {
            mDoneButton.Visibility = ViewStates.Visible;
        }

        public void CloseHelp()
        {
            if (onClose != null)
            {
                onClose();
            }
        }
    }
}
