/*
 * Shows a list of notifications plus an optional sponsor ad banner, and reports user actions
 * outward through three events. SetContentView inflates the layout on the UI thread, and SetupUI
 * then finds the views by their numeric tags. SetOptions must supply a base cell before
 * SetNotifications, which builds a new list adapter on each call. SetAd either loads the ad's wide
 * image and wires its click to open the ad link, or hides the ad container when there is no image.
 * Clearing all raises the clear event and then empties the list locally.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using BrateLin;
using BrateLin.Adapters;
using Newtonsoft.Json.Linq;
using Square.Picasso;
using System.Net.Http;
using BrateLin.Activities;
using Android.Support.V4.View;
using Notification = CydeRio.Core.Notification;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myZALVALIN")]
    public class NotificationsListPanel : Activity, IViewMyNotificationsPanel
    {
        /// <summary>
        /// Numeric view tags that SetupUI looks up in the inflated layout, so the layout's views
        /// must carry these same tags to be found.
        /// </summary>
        public const int ADCONTAINER = 10;
        public const int ADIMAGEVIEW = 20;
        public const int CLEARBUTTON = 130;
        public const int FROMOURSPONSORSLABEL = 40;
        public const int NONOTIFICATIONSLABEL = 50;
        public const int TABLEVIEW = 80;
        public const int ADBUTTON = 90;

        public const int HEADERVIEW = 189;
        public bool hasFixedTopNav = false;

        public static int NOTIFICATIONLISTHEIGHT = 51;
        public static bool ADJUSTCLEARALLFRAME = false;

        protected Ad mAd;
        protected LinearLayout mAdContainer;
        protected ImageView mImageViewAd;
        protected TextView mTextViewClearAll;
        protected ListView mListViewNotifications;
        protected LinearLayout mLinearLayoutClearAll;
        protected BrateLin.BaseCell mBaseCell;

        public event OnUserInput_SelectNotification onViewNotification;
        public event OnUserInput_SelectAd onViewAd;
        public event OnUserInput_Empty onClearNotifications;

        /// <summary>
        /// Inflation and view lookup run together on the UI thread, so the fields set by SetupUI
        /// are ready only after this callback has run.
        /// </summary>
        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {

                base.SetContentView(layoutResID);
                SetupUI();
            });
        }

        public virtual void SetOptions(BrateLin.BaseCell aBaseCell)
        {
            mBaseCell = aBaseCell;
        }

        public override void OnBackPressed()
        {
            // Back presses are forwarded to the parent activity, so this panel relies on being
            // hosted inside another activity.
            Parent.OnBackPressed();
        }

        protected virtual void SetupUI()
        {
            mLinearLayoutClearAll = BrateLin.Utils.CastedViewWithTag<LinearLayout>(this, CLEARBUTTON);
            mListViewNotifications = BrateLin.Utils.CastedViewWithTag<ListView>(this, TABLEVIEW);
            mImageViewAd = BrateLin.Utils.CastedViewWithTag<ImageView>(this, ADIMAGEVIEW);
            mAdContainer = BrateLin.Utils.CastedViewWithTag<LinearLayout>(this, ADCONTAINER);

            // Only the clear-all row gets a handler here; the ad image's click handler is attached
            // in SetAd.
            mLinearLayoutClearAll.Click += OnClearAll;
        }

        protected virtual void OnClearAll(object sender, EventArgs e)
        {
            // Listeners are told first, and then the list is replaced with an empty one, so the
            // screen clears without waiting for new data.
            if(onClearNotifications != null)
            {
                onClearNotifications();
            }
            SetNotifications(new List<Notification>());
        }

        protected virtual void OnNotificationSelected(Notification selectedNotification)
        {
            if (onViewNotification != null)
            {
                onViewNotification(selectedNotification);
            }
        }

        protected virtual void OnViewAd(object sender, EventArgs e)
        {
            if (onViewAd != null)
            {
                onViewAd(mAd);
            }
            // The link comes from the mAd stored by the latest SetAd and is opened through an
            // ActionView intent after listeners have been notified.
            var uri = Android.Net.Uri.Parse(mAd.Link);
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        protected virtual void AdjustAspectRatio()
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                if (mImageViewAd != null)
                {
                    int width = mImageViewAd.Width;

                    // The banner height is 23 percent of the image view's current width, floored.
                    // For example, a width of 1080 gives 248.4 and so 248 pixels, and the
                    // container gets the same height.
                    int height = Convert.ToInt16(Math.Floor(width * .23f));

                    mImageViewAd.LayoutParameters.Height = height;
                    mImageViewAd.LayoutParameters.Width = width;

                    mImageViewAd.RequestLayout();

                    if (mAdContainer != null)
                    {
                        mAdContainer.LayoutParameters.Height = height;
                        mAdContainer.RequestLayout();
                    }
                }
            });
        }

        public virtual void SetNotifications(List<Notification> aNotification)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                // The check runs inside the UI-thread callback, so the exception is raised there
                // rather than at the caller.
                if (mBaseCell == null)
                {
                    throw new Exception("You need to call SetOptions and pass in a base cell now!");
                }
                // A fresh adapter is built on each call, and its selection event is forwarded
                // through OnNotificationSelected to onViewNotification.
                NotificationListAdapter adapter = new NotificationListAdapter(this, aNotification, mBaseCell);
                adapter.NotificationSelected += OnNotificationSelected;
                mListViewNotifications.Adapter = adapter;
            });
        }

        public virtual void SetAd(Ad aAd)
        {
            // The ad is stored even when it is null or has no image, so OnViewAd reads whatever
            // was set last.
            mAd = aAd;
            if (aAd != null && aAd.WideImage != null && aAd.WideImage.Length > 0)
            {
                CydeRio_Tools.RunOnUIThread(() =>
                {
                    if (mImageViewAd != null)
                    {
                        Picasso.With(MainActivity.INSTANCE.BaseContext)
                   .Load(ProjectMainActivity.GetImageUrl(mAd.WideImage))
                   .Fit()
                   .CenterInside()
                   .Into(mImageViewAd);

                        // Removing the handler before adding it keeps a single click subscription
                        // when SetAd is called repeatedly.
                        mImageViewAd.Click -= OnViewAd;
                        mImageViewAd.Click += OnViewAd;

                        AdjustAspectRatio();
                    }
                });
            }
            else
            {
                // A null ad, or one with a missing or empty wide image, hides the whole container
                // instead of leaving a blank banner.
                if (mAdContainer != null)
                {
                    mAdContainer.Visibility = ViewStates.Gone;
                }
            }
        }
    }
}
