/*
 * Builds the iterator (track) screen as an Android activity on top of ContentIteratorPanel, adding
 * a quit flow and a one-time alarm prompt. Opening settings shows a confirmation dialog, and
 * confirming asks CydeRio_Services to delete the iterator. On success, the linked content's start
 * and complete-iterator actions are un-completed, page states are reset and the app navigates to
 * the menu view. On failure, the reason is shown on the loading panel. SetContentIterator shows an
 * alarm prompt after the base setup, but only when the static SHOW_SETTINGS flag is set.
 */
using System;
using Android.App;
using Android.Views;

namespace CydeRio.Core
{
    [Activity(Label = "myZALVALIN")]
    public class CustomContentIteratorPanel : ContentIteratorPanel
    {
        /// <summary>
        /// Static one-shot flag shared across instances: SetContentIterator clears it before
        /// building the alarm prompt, so the prompt appears once per setting.
        /// CustomContentPanel.OnCreateIterator_Success sets it back to false.
        /// </summary>
        public static bool SHOW_SETTINGS = false;

        protected override void OnViewSettings(System.Object sender, System.EventArgs e)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("Track Options");
            alert.SetMessage("Would you like to quit this track? You will lose all progress.");
            alert.SetPositiveButton("Quit Track", (zsender, args) =>
            {
                // Sends the iterator id, its type cast to int and the linked content id. The
                // outcome arrives through OnIteratorQuit or OnIteratorQuit_Fail, not as a return
                // value.
                CydeRio_Services.INSTANCE.DeleteIterator(mContentIterator.Id, (int)mContentIterator.IteratorType, mContentIterator.LinkedContent.Id, OnIteratorQuit, OnIteratorQuit_Fail);
            });

            alert.SetNegativeButton("Cancel", (zsender, args) =>
            {
            });

            Dialog dialog = alert.Create();
            dialog.Show();
        }

        void OnIteratorQuit(string aSuccess)
        {
            // The null-conditional skips content that does not carry this action. Both actions are
            // un-completed so the linked content no longer reads as started or finished.
            mContentIterator.LinkedContent.GetActionById(Custom_App.ACTION_COMPLETEITERATOR)?.UnComplete(mContentIterator.LinkedContent.Id);
            mContentIterator.LinkedContent.GetActionById(Custom_App.ACTION_STARTITERATOR)?.UnComplete(mContentIterator.LinkedContent.Id);
            CydeRio_Services.INSTANCE.ResetPageStates();
            CydeRio_App.INSTANCE.HideLoadingPanel();
            CydeRio_App.INSTANCE.NavigateToUrl("/" + CydeRio_Tools.VIEW_MENU.ToString());
        }

        void OnIteratorQuit_Fail(string aReason)
        {
            CydeRio_App.INSTANCE.ChangeLoadingPanel(aReason);
            // The failure reason stays visible for a 1000 ms delay before the panel is hidden.
            CydeRio_App.INSTANCE.HideLoadingPanel(1000);
        }

        public override void SetContentIterator(ContentIterator aContent)
        {
            base.SetContentIterator(aContent);

            if (SHOW_SETTINGS)
            {
                SHOW_SETTINGS = false;
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle("Track Started!");
                builder.SetMessage("Would you like to set an alarm for this track?");
                builder.SetPositiveButton("Yes", (zsender, args) =>
                {
                    // The alarm panel itself belongs to the main activity, reached through its
                    // static instance.
                    BrateLin.ProjectMainActivity.PINSTANCE.OnShouldShowAlarmPanel(true);
                });

                builder.SetNegativeButton("Not Now", (zsender, args) =>
                {
                });

                Dialog dialog = builder.Create();
                dialog.Show();
            }
        }
    }
}
