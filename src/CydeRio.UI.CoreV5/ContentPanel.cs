/*
 * Base fragment that shows one piece of content and optionally moves it along a content iterator.
 * SetContent stores the content, plus the iterator when given, then runs the SetupUI hook on the
 * UI thread. Messages from embedded web content are checked for button actions and still passed on
 * to the base class. The iterator methods create a server iterator for the current content, or
 * advance an existing one when this content is at its position, and report the result through
 * virtual hooks that subclasses override.
 */
using System;
using System.Collections.Specialized;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using BrateLin;
using CydeRio.Core;

namespace CydeRio.UI.CoreV5
{
    public class ContentPanel : BaseFragment, IContentPanel
    {
        public const int WEBVIEW = 999;

        protected Content mContent;
        protected ContentIterator mContentIterator;
        protected WebView ov;

        public event OnUserInput_SelectString onViewUrl;
        public event OnUserInput_SelectInt onChangeSize;

        public override void OnDetach()
        {
            base.OnDetach();
        }

        public override void OnStart()
        {
            base.OnStart();
            PrepareControls();
        }

        protected virtual void PrepareControls()
        {
        }

        public virtual void SetContent(Content aContent, ContentIterator aIterator)
        {
            mContentIterator = aIterator;
            SetContent(aContent);
        }

        public virtual void SetContent(Content aContent)
        {
            mContent = aContent;
            CydeRio_Tools.RunOnUIThread(() =>
            {
                SetupUI();
            });
        }

        public virtual void OnReturnToApp()
        {

        }

        public virtual void OnNotificationReceived(Notification n)
        {

        }

        protected virtual void SetupUI()
        {
        }

        /// <summary>
        /// Forwards the web content height to onChangeSize listeners, cut to an int: 812.7 becomes
        /// 812. Nothing happens without a subscriber.
        /// </summary>
        protected virtual void ResizeToWebHeight(float height)
        {
            if (onChangeSize != null)
            {
                onChangeSize((int)height);
            }
        }

        /// <summary>
        /// A message containing "://button_action" has its "action" and "id" values handed to
        /// ButtonActionReceived; the base handler runs afterwards for every message, including
        /// button actions.
        /// </summary>
        protected override void EmbeddableMessageReceived(String aMessage, NameValueCollection aCollection)
        {
            if (aMessage.Contains("://button_action"))
            {
                String aAction = aCollection["action"];
                String aId = aCollection["id"];
                ButtonActionReceived(aAction, aId, aCollection);
            }
            base.EmbeddableMessageReceived(aMessage, aCollection);
        }

        public virtual void ButtonActionReceived(String aAction, String aId, NameValueCollection aCollection)
        {

        }

        /// <summary>
        /// After login, asks the service to create an iterator for this user and content; a user
        /// who is not logged in is sent to login, whose callback runs this method again.
        /// </summary>
        protected virtual void CreateIterator()
        {
            CydeRio_Services.INSTANCE.ResetPageStates();
            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                CydeRio_App.INSTANCE.ShowLoadingPanel("Loading");
                CydeRio_Services.INSTANCE.CreateIterator(CydeRio_App.INSTANCE.currentUser.Id, mContent.Id, 1, 1, OnCreateIterator_Success, OnCreateIterator_Error);
            }
            else
            {
                CydeRio_App.INSTANCE.RequireLogin(() => { CreateIterator(); });
            }
        }

        protected virtual void OnCreateIterator_Success(ContentIterator aIterator)
        {
            CydeRio_App.INSTANCE.ChangeLoadingPanel("Success!");
            CydeRio_App.INSTANCE.HideLoadingPanel(1000);
            // Navigates to the iterator view by its interface number and the new iterator id.
            CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)CydeRio_UI.Interface_ID.CONTENT_ITERATOR + "/" + aIterator.Id);
        }

        protected virtual void OnCreateIterator_Error(String aError)
        {
            CydeRio_App.INSTANCE.ChangeLoadingPanel(aError);
            CydeRio_App.INSTANCE.HideLoadingPanel(1000);
        }

        /// <summary>
        /// Advances only when the content's ChildId equals the iterator's current position; any
        /// other content calls OnIteratorNoNeedToMove instead. The handler is subscribed before
        /// Increment so the status change it raises reaches OnIteratorChanged. If the position read
        /// after Increment is Total - 1, alarms are cancelled and the finished hook runs: with
        /// Total 5 and ChildId equal to a position of 3, reaching 4 finishes.
        /// </summary>
        protected virtual void MoveIteratorForward()
        {
            CydeRio_Services.INSTANCE.ResetPageStates();
            if (mContent.ChildId == mContentIterator.Position)
            {
                mContentIterator.onStatusChange += OnIteratorChanged;
                mContentIterator.Increment();
                if (mContentIterator.Position == mContentIterator.Total - 1)
                {
                    CancelAlarms();
                    OnIteratorFinished();
                }
            }
            else
            {
                OnIteratorNoNeedToMove();
            }
        }

        protected virtual void CancelAlarms() { }

        /// <summary>
        /// Unsubscribes first so each MoveIteratorForward call produces at most one moved-forward
        /// callback, even though the handler is added again on every advance.
        /// </summary>
        protected virtual void OnIteratorChanged(ContentIterator aIterator)
        {
            mContentIterator.onStatusChange -= OnIteratorChanged;
            OnIteratorMovedForward();
        }

        #region iterator messages

        protected virtual void OnIteratorNoNeedToMove()
        {
            Console.WriteLine("OnIteratorNoNeedToMove should probably be overwritten in your project.  Ususally you need to complete the content still!");
        }

        protected virtual void OnIteratorMovedForward()
        {
            Console.WriteLine("OnIteratorMovedForward should probably be overwritten in your project.  Ususally you need to complete the content still!");
        }
        protected virtual void OnIteratorFinished()
        {
            Console.WriteLine("OnIteratorFinished should probably be overwritten in your project.  Ususally you need to complete the content still!");
        }

        #endregion
    }
}
