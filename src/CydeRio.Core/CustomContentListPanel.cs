/*
 * Adds a prayer-category subscribe button to the content list screen, kept only when the list's
 * first bucket is the share wall. SetOptions runs the base setup, finds the button, shows a
 * one-time help dialog, and builds mSelectedTags from Config.TAGS with each tag's preferred flag.
 * Pressing the button (after a login if needed) opens a multi-select popup listing those tags.
 * Closing the popup writes the picks back into the tags and syncs the chosen ids to the server; if
 * the sync fails, each flag is reset from the user's stored preferences. Content that carries an
 * iterator id opens the survey screen instead of the default view.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CydeRio.UI.CoreV5;
using BrateLin;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    [Activity(Label = "myZALVALIN")]
    public class CustomContentListPanel : ContentListPanel
    {
        /// <summary>
        /// Number passed to CastedViewWithTag to find the subscribe button in this screen's views.
        /// </summary>
        public const int SUBSCRIBEPRAYERBUTTON = 61;

        protected SelectManyPopupPanel mPopup;
        /// <summary>
        /// Holds every prayer-category tag, chosen or not, in Config.TAGS order. The popup's rows
        /// are built from it and read back by index, so this list and the popup's answer must keep
        /// the same order and length.
        /// </summary>
        protected List<Tag> mSelectedTags;
        protected ImageView mSubscribeButton;

        public override void SetOptions(bool aHideHeader, bool aCanBeCreated, bool aIsSearch)
        {
            // The base setup comes first because the lines below read mBuckets and look up views.
            base.SetOptions(aHideHeader, aCanBeCreated, aIsSearch);

            mSubscribeButton = this.CastedViewWithTag<ImageView>(SUBSCRIBEPRAYERBUTTON);

            bool hideSubscribe = true;
            // Only a list whose first bucket is ShareWall keeps the button; an empty bucket list
            // hides it.
            if (mBuckets.Count > 0 && mBuckets[0] == Custom_App.BUCKET_SHAREWALL)
            {
                hideSubscribe = false;
            }

            if(hideSubscribe)
            {
                mSubscribeButton.Visibility = ViewStates.Gone;
            }
            else
            {
                mSubscribeButton.Click += OnSubscribePressed;
            }

            //If the subscribe help was not shown yet AND share wall, show subscribe info.
            if((CydeRio_App.INSTANCE.currentUser.AppData["subscribe_prayer_help"] == null) && mBuckets.Count > 0 && mBuckets[0] == Custom_App.BUCKET_SHAREWALL)
            {
                // showSubscribeHelp stores the marker key, so the dialog appears once for a saved
                // user.
                showSubscribeHelp();
            }

            BuildTagsList();
        }

        protected virtual void showSubscribeHelp()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle("Subscribe");
            builder.SetMessage("You can now subscribe to prayer requests by tapping the subscribe button in the upper left corner!");
            // The Ok button only closes the dialog.
            builder.SetPositiveButton("Ok", delegate (System.Object zsender, DialogClickEventArgs args) {

            });
            builder.Create().Show();

            // Any non-null value marks the help as seen. SaveUser writes it into the saved user
            // JSON, so the null check in SetOptions fails on later visits.
            CydeRio_App.INSTANCE.currentUser.AppData["subscribe_prayer_help"] = "shown";
            CydeRio_App.INSTANCE.SaveUser(CydeRio_App.INSTANCE.currentUser);
        }

        /// <summary>
        /// Rebuilds the prayer-category list and marks the tags the current user prefers. It runs
        /// on every SetOptions and again after a login, so a newly signed-in user's preferences are
        /// picked up.
        /// </summary>
        public void BuildTagsList()
        {
            mSelectedTags = new List<Tag>();
            for (int i = 0; i < Config.TAGS.Count; i++)
            {
                Tag tag = Config.TAGS[i];
                if (tag.Type == Custom_App.TAGTYPE_PRAYERCATEGORY)
                {
                    mSelectedTags.Add(tag);
                }

                // Every tag in Config.TAGS is checked, not only prayer categories. This loop only
                // ever sets Preferred to true; a flag is cleared only by the popup answer or the
                // sync error path.
                if (CydeRio_App.INSTANCE.currentUser.HasPrefferedTagId(tag.Id))
                {
                    tag.Preferred = true;
                }
            }
        }

        protected virtual void OnSubscribePressed(object sender, EventArgs e)
        {
            // A signed-out user goes through the login flow first. On success the tags are rebuilt
            // for the new user, and this handler runs again, which now passes the check.
            if (!CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                CydeRio_App.INSTANCE.RequireLogin(delegate ()
                {
                    BuildTagsList();
                    OnSubscribePressed(null, null);
                });
                return;
            }

            // Two parallel lists: index i of each describes mSelectedTags[i]. The popup shows the
            // names, with the currently preferred ones checked.
            List<string> tagNames = new List<string>();
            List<bool> tagPreferred = new List<bool>();

            for (int i = 0; i < mSelectedTags.Count; i++)
            {
                Tag innerTag = mSelectedTags[i];
                tagNames.Add(innerTag.Name);
                tagPreferred.Add(innerTag.Preferred);
            }


            // The holder supplies both the popup activity, which is set up here, and its view,
            // which is handed to ShowMessage below.
            ViewActivityHolder inHolder = BrateLin.AndroidTools.GetActivityFromString("SelectManyPopupPanel", typeof(CydeRio.UI.CoreV5.SelectManyPopupPanel));
            mPopup = (SelectManyPopupPanel)inHolder.Activity;
            mPopup.SetContentView(Resource.Layout.SelectManyPopupPanel);

            // The close handler is attached before the options are filled in, and it detaches
            // itself when it runs.
            mPopup.onClose += OnChooseCatsPressed_OnChoose;
            mPopup.SetOptions(tagNames, tagPreferred);

            ProjectMainActivity.PINSTANCE.ShowMessage(inHolder.View);
        }

        /// <summary>
        /// Reads the popup's answer, updates the local flags and syncs the chosen ids. For example,
        /// tags [A, B, C] with picks [true, false, true] set A and C as preferred and send [A.Id,
        /// C.Id].
        /// </summary>
        protected virtual void OnChooseCatsPressed_OnChoose()
        {
            // Selected is read by index against mSelectedTags, so it has one entry for each tag
            // passed in as tagPreferred.
            List<bool> pickedTags = mPopup.Selected;

            List<int> selectedPrefId = new List<int>();

            for (int i = 0; i < mSelectedTags.Count; i++)
            {
                mSelectedTags[i].Preferred = pickedTags[i];
                if (pickedTags[i])
                {
                    selectedPrefId.Add(mSelectedTags[i].Id);
                }
            }

            // The panel is hidden and mPopup is dropped before the server call, so the callbacks
            // below use only mSelectedTags.
            ProjectMainActivity.PINSTANCE.HidePanel(mPopup.FindViewById(Resource.Id.panel));
            mPopup.onClose -= OnChooseCatsPressed_OnChoose;
            mPopup = null;

            // Sends the full set of chosen ids for the prayer-category type. The local flags were
            // already updated above, before the server answers.
            CydeRio_Services.INSTANCE.SyncPreferredTagsOfType(selectedPrefId, Custom_App.TAGTYPE_PRAYERCATEGORY, delegate (string aStatus)
            {
                Console.WriteLine(aStatus);
            }, delegate (string aError)
            {
                Console.WriteLine(aError);
                // On failure each tag is reset from the ids the user has stored, which undoes the
                // change made above.
                for (int i = 0; i < mSelectedTags.Count; i++)
                {
                    mSelectedTags[i].Preferred = CydeRio_App.INSTANCE.currentUser.HasPrefferedTagId(mSelectedTags[i].Id);
                }
                CydeRio_App.INSTANCE.OnError(aError);
            });
        }


        protected override void ViewContentUrl(Content aContent)
        {
            if (aContent == null)
            {
                return;
            }

            // Content whose raw data has an iterator_id other than "-1" opens the survey page. For
            // example, iterator_id 12 gives the url "/<Survey value>/12". A null content was
            // already dropped above.
            if (aContent.RawData["iterator_id"] != null && (string)aContent.RawData["iterator_id"] != "-1")
            {
                int surveyIndex = (int)AppScreensEnum.Survey;
                ViewStringUrl("/" + surveyIndex.ToString() + "/" + aContent.RawData["iterator_id"], null);
                return;
            }
            base.ViewContentUrl(aContent);
        }
    }
}
