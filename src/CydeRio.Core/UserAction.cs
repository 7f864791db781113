/*
 * Represents an action a user can complete on a content item, parsed from JSON, and toggles its
 * completion through CydeRio_Services. Complete and UnComplete first clear the API URL cache. If
 * nobody is logged in, they defer to RequireLogin and retry afterwards; otherwise they optionally
 * show the loading panel and call the service. The service callbacks update UserCompleted and
 * TotalCompleted only after the server replies, restore the flag on error, and raise
 * onStatusChange in every outcome.
 */
using System;
using System.Web;
using Newtonsoft.Json.Linq;
using static CydeRio.Core.CydeRio_Services;
using static CydeRio.Core.CydeRio_App;

namespace CydeRio.Core
{
    public class UserAction
    {

        public int Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Button { get; set; }

        public string CompletedLang { get; set; }
        public string SortLang { get; set; }
        public string State1Lang { get; set; }
        public string State2Lang { get; set; }

        public int XpReward { get; set; }
        public int CoinReward { get; set; }

        public int ContentId { get; set; } //in the api, is this just call content_id
        public int ActionType { get; set; }
        public int TotalCompleted { get; set; }
        public bool UserCompleted { get; set; }
        /// <summary>
        /// The JSON this action was built from; the parameterless constructor leaves it null.
        /// </summary>
        protected JToken mRawData;

        /// <summary>
        /// Raised after every success or error callback so views can redraw the button state.
        /// </summary>
        public event OnUserInput_SelectUserAction onStatusChange;

        public UserAction()
        {
            
        }

        /// <summary>
        /// Text fields are HTML-decoded. Numeric fields are parsed only when their key is present;
        /// otherwise they stay 0, and UserCompleted stays false.
        /// </summary>
        public UserAction(JToken aData)
        {
            mRawData = aData;

            Name = HttpUtility.HtmlDecode((string)aData["action_name"]);
            Icon = HttpUtility.HtmlDecode((string)aData["action_icon"]);
            Button = HttpUtility.HtmlDecode((string)aData["action_button"]);

            CompletedLang = HttpUtility.HtmlDecode((string)aData["action_lang"]);
            SortLang = HttpUtility.HtmlDecode((string)aData["action_sortlang"]);
            State1Lang = HttpUtility.HtmlDecode((string)aData["action_buttonlang_state1"]);
            State2Lang = HttpUtility.HtmlDecode((string)aData["action_buttonlang_state2"]);

            if(aData["action_xpreward"] != null)
            {
                XpReward = Convert.ToInt32((string)aData["action_xpreward"]);
            }
            if (aData["action_coinreward"] != null)
            {
                CoinReward = Convert.ToInt32((string)aData["action_coinreward"]);
            }
            if (aData["content_id"] != null)
            {
                ContentId = Convert.ToInt32((string)aData["content_id"]);
            }
            if (aData["total_completed"] != null)
            {
                TotalCompleted = Convert.ToInt32((string)aData["total_completed"]);
            }
            if(aData["action_id"] != null)
            {
                Id = Convert.ToInt32((string)aData["action_id"]);
            }

            if (aData["action_type"] != null)
            {
                ActionType = Convert.ToInt32((string)aData["action_type"]);
            }

            if (aData["user_completed"] != null)
            {
                // The value is parsed as an integer first, so "0" gives false and any other
                // integer, such as "1", gives true; a non-numeric string throws.
                UserCompleted = Convert.ToBoolean(Convert.ToInt32((string)aData["user_completed"]));
            }
        }

        /// <summary>
        /// Chooses the request from the current local flag, which changes only after the server
        /// responds.
        /// </summary>
        public void ToggleComplete(int aContentId)
        {
            if(UserCompleted)
            {
                UnComplete(aContentId);
            }
            else
            {
                Complete(aContentId);
            }
        }

        public void ToggleComplete(int aContentId, bool aShowLoading)
        {
            if (UserCompleted)
            {
                UnComplete(aContentId, aShowLoading);
            }
            else
            {
                Complete(aContentId, aShowLoading);
            }


        }

        /// <summary>
        /// The URL cache is cleared even when nobody is logged in. The retry after login calls the
        /// single-argument overload, which always shows the loading panel whatever aShowLoading
        /// was.
        /// </summary>
        public void Complete(int aContentId, bool aShowLoading)
        {

            CydeRio_Services.INSTANCE.api.ClearUrlCache();

            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                if (aShowLoading)
                {
                    CydeRio_App.INSTANCE.ShowLoadingPanel(Lang.COMPLETING);
                }
                CydeRio_Services.INSTANCE.CompleteAction(Id, aContentId, (String aStatus) =>
                {

                    Complete_Complete(aStatus, aShowLoading);
                },
                (String aError) =>
                {
                    Complete_Error(aError, aShowLoading);
                });
            }
            else
            {
                CydeRio_App.INSTANCE.RequireLogin(() =>
                {
                    Complete(aContentId);
                });
            }


        }

        public void Complete(int aContentId)
        {
            this.Complete(aContentId, true);
        }

        public void UnComplete(int aContentId, bool aShowLoading)
        {

            CydeRio_Services.INSTANCE.api.ClearUrlCache();

            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                if (aShowLoading)
                {
                    CydeRio_App.INSTANCE.ShowLoadingPanel(Lang.COMPLETING);
                }
                CydeRio_Services.INSTANCE.UnCompleteAction(Id, aContentId, (String aStatus) =>
                {

                    UnComplete_Complete(aStatus, aShowLoading);
                },
                (String aError) =>
                {

                    UnComplete_Error(aError, aShowLoading);

                });
            }
            else
            {
                CydeRio_App.INSTANCE.RequireLogin(() =>
                {
                    UnComplete(aContentId);
                });
            }
        }

        public void UnComplete(int aContentId)
        {
            this.UnComplete(aContentId, true);
        }


        /// <summary>
        /// aHide is the caller's aShowLoading value, so the panel is hidden only if it was shown.
        /// The completed count goes up by one locally instead of being fetched again, and the
        /// notification count is reloaded.
        /// </summary>
        protected void Complete_Complete(String aString, bool aHide)
        {
            if (aHide)
            {
                CydeRio_App.INSTANCE.HideLoadingPanel(1000);
            }
            UserCompleted = true;
            TotalCompleted++;
            CydeRio_App.INSTANCE.LoadNotificationCount();

            if (onStatusChange != null)
            {
                onStatusChange(this);
            }
        }

        /// <summary>
        /// Sets UserCompleted back to false, the state it had before the completion attempt.
        /// </summary>
        protected void Complete_Error(String aReason, bool aHide)
        {
            if (aHide)
            {
                CydeRio_App.INSTANCE.ChangeLoadingPanel(aReason);
                CydeRio_App.INSTANCE.HideLoadingPanel(1000);
            }
            UserCompleted = false;

            if (onStatusChange != null)
            {
                onStatusChange(this);
            }

        }

        /// <summary>
        /// Decrements the local count; unlike a completion, it does not reload the notification
        /// count.
        /// </summary>
        protected void UnComplete_Complete(String aString, bool aHide)
        {
            if (aHide)
            {
                CydeRio_App.INSTANCE.ChangeLoadingPanel(Lang.LOADING_SUCCESS);
                CydeRio_App.INSTANCE.HideLoadingPanel(1000);
            }
            UserCompleted = false;
            TotalCompleted--;
            if (onStatusChange != null)
            {
                onStatusChange(this);
            }
        }

        /// <summary>
        /// Sets UserCompleted back to true, the state it had before the un-completion attempt.
        /// </summary>
        protected void UnComplete_Error(String aReason, bool aHide)
        {
            if (aHide)
            {
                CydeRio_App.INSTANCE.ChangeLoadingPanel(aReason);
                CydeRio_App.INSTANCE.HideLoadingPanel(1000);
            }
            UserCompleted = true;
            if (onStatusChange != null)
            {
                onStatusChange(this);
            }
        }
    }
}
