/*
 * Activity that shows one user message, with a title, a sub-text, an icon and an animated progress
 * bar, then asks to be closed. SetUserMessage fills the views on the UI thread according to the
 * message type and starts a three-second one-shot timer. The timer callback runs off the UI
 * thread, so InvokeCloseEvent moves the onCloseMessage call back onto it. Views come from numeric
 * tags once SetContentView has inflated the layout.
 */
using System;

using Android.Content;
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Graphics;
using Android.Views;

using System.Threading;
using CydeRio.Core;
using Android.Content.Res;
using Android.Animation;
using BrateLin;
using Square.Picasso;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myCBN")]
    public class UserMessagePanel : Activity, IUserMessagePanel
    {
        public const int ICONIMAGEVIEW = 10;
        public const int MESSAGELABEL = 60;
        public const int MESSAGECONTAINER = 30;
        public const int PROGRESS = 40;
        public const int PROGRESSCONTAINER = 50;
        public const int SUBMESSAGELABEL = 20;

        protected TextView mTitleText;
        protected TextView mSubTextView;
        protected ImageView mImageView;
        protected LinearLayout mProgressContainer;
        protected LinearLayout mProgressBar;
        protected Timer mCloseTimer; // kept, so the collector can't take it before it fires

        public event OnUserInput_Empty onCloseMessage;

        /// <summary>
        /// Timer callbacks run on a thread-pool thread, so the event is raised on the UI thread
        /// where listeners can touch views.
        /// </summary>
        protected void InvokeCloseEvent()
        {
            CydeRio_Tools.RunOnUIThread(() => 
            {
                if (onCloseMessage != null)
                {
                    onCloseMessage();
                }                
            });            
        }

        public virtual void SetupUI()
        {
            mTitleText = Utils.CastedViewWithTag<TextView>(this, UserMessagePanel.MESSAGELABEL);
            mSubTextView = Utils.CastedViewWithTag<TextView>(this, UserMessagePanel.SUBMESSAGELABEL);
            mImageView = Utils.CastedViewWithTag<ImageView>(this, UserMessagePanel.ICONIMAGEVIEW);
            mProgressContainer = Utils.CastedViewWithTag<LinearLayout>(this, UserMessagePanel.PROGRESSCONTAINER);
            mProgressBar = Utils.CastedViewWithTag<LinearLayout>(this, UserMessagePanel.PROGRESS);
        }


        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                base.SetContentView(layoutResID);
                SetupUI();
            });
        }

        /// <summary>
        /// Tints the background of the progress container; it does nothing when SetupUI has not yet
        /// found that view.
        /// </summary>
        public void SetProgressBarColor(Color aColor)
        {
            if (mProgressContainer == null)
                return;
            AndroidTools.SetDrawableBackgroundColor (mProgressContainer.Background, aColor);
        }

        /// <summary>
        /// Tints the background of the progress bar view; it does nothing when SetupUI has not yet
        /// found that view.
        /// </summary>
        public void SetProgressBarBackgroundColor(Color aColor)
        {
            if (mProgressBar == null)
                return;
             AndroidTools.SetDrawableBackgroundColor (mProgressBar.Background, aColor);
        }

        /// <summary>
        /// Pivot 0 makes the bar grow or shrink from its left edge. The start scale is set before
        /// animating, so each call animates from aFrom to aTo over 500 ms rather than from the
        /// bar's previous scale; 1 is the bar's full width.
        /// </summary>
        protected void ScaleThatBar(float aFrom, float aTo)
        {
            mProgressBar.PivotX = 0;
            mProgressBar.ScaleX = aFrom;
            ObjectAnimator lObjectAnimator = ObjectAnimator.OfFloat(mProgressBar, "scaleX", aFrom, aTo);
            lObjectAnimator.SetDuration(500);
            lObjectAnimator.Start();
        }

        public virtual void SetUserMessage(UserMessage aMessage)
        {
            CydeRio.Core.CydeRio_Tools.RunOnUIThread(() =>
            {
                switch (aMessage.MessageType)
                {
                    case CydeRio_Defaults.MESSAGE_TYPE.MESSAGE_TYPE_BADGE:
                        {
                            Badge lBadge = aMessage.AttachedBadge;
                            string lMessage = "Progress";

                            // The badge image is loaded from its URL into the icon view, fitted
                            // and centred inside it.
                            Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(lBadge.Image)).Fit().CenterInside().Into(mImageView);

                            mSubTextView.Text = lMessage;
                            mTitleText.Text = lBadge.Name;

                            // Badge percentages are used directly as scale factors, animating from
                            // the last recorded value to the current one.
                            ScaleThatBar(lBadge.LastPercentCompleted, lBadge.PercentCompleted);
                        }
                        break;
                    case CydeRio_Defaults.MESSAGE_TYPE.MESSAGE_TYPE_ITERATOR:
                        {
                        ContentIterator lIterator = aMessage.AttachedIterator;
                        mSubTextView.Text = "Progress";
                        mTitleText.Text = "Day Completed!";
                        mImageView.SetImageResource(CydeRio_Core.Resource.Drawable.Icon);
                        if (lIterator.Complete)
                            mTitleText.Text = "Completed!";
                        // Animates from the previous step to the current one: position 3 of 5
                        // scales from 0.4 to 0.6, and position 1 starts from 0.
                        ScaleThatBar((lIterator.Position - 1) / (float)lIterator.Total, lIterator.Position / (float)lIterator.Total);
                        }
                        break;
                    case CydeRio_Defaults.MESSAGE_TYPE.MESSAGE_TYPE_GENERIC_DATA:
                        {
                            mSubTextView.Text = (string)aMessage.GenericData["SubMessage"];
                            mTitleText.Text = (string)aMessage.GenericData["Message"];

                            // The icon is loaded only when "LoadedIcon" is present; the progress
                            // bar is hidden for generic messages because they carry no progress.
                            if (aMessage.GenericData["LoadedIcon"] != null)
                            {
                                Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl((string)aMessage.GenericData["LoadedIcon"])).Fit().CenterInside().Into(mImageView);
                            }
                            mProgressContainer.Visibility = ViewStates.Gone;
                        }
                        break;
                    // Action and campaign messages leave the views as they are, but the close
                    // timer below still starts.
                    case CydeRio_Defaults.MESSAGE_TYPE.MESSAGE_TYPE_ACTION:
                    case CydeRio_Defaults.MESSAGE_TYPE.MESSAGE_TYPE_CAMPAIGN:
                        break;
                }
            });

            TimerCallback lSuccessTimerCallBack = new TimerCallback((obj) =>
            {                
                InvokeCloseEvent();
            });
            // Disposing the earlier timer means a new message restarts the three-second countdown
            // instead of letting an earlier one close the panel early.
            if (mCloseTimer != null) mCloseTimer.Dispose();
            mCloseTimer = new Timer(lSuccessTimerCallBack, null, 3000, Timeout.Infinite);
        }
    }
}
