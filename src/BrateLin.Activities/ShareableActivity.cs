/*
 * Starts sharing flows for content from an Android activity and turns their outcome into a
 * Complete call on a stored UserAction. Web shares open a facebook or twitter share URL through
 * CydeRio_App.INSTANCE.ShowIFrame and check each URL handed back to a page-change handler for a
 * configured completion marker. Native shares start an ACTION_SEND text/plain activity with
 * request code 0, and OnActivityResult completes the action when that activity returns. Each entry
 * point stores the action in a field before opening anything, so a share must be started through
 * these methods before a callback can complete it, and each new share overwrites the previous one.
 */
using System;
using Android.App;
using Android.Content;

using CydeRio;
using CydeRio.Core;
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Android.Runtime;
using Uri = Android.Net.Uri;
using Android.Provider;



namespace BrateLin.Activities
{
    [Activity(Label = "myZALVALIN")]
    public class ShareableActivity : BaseActivity
    {
        protected Action mTwitterOnComplete;
        protected Action mFacebookOnComplete;
        /// <summary>
        /// Pending action for the Facebook page and for every ACTION_SEND share; both
        /// OnFacebookSharedPageChange and OnActivityResult complete it.
        /// </summary>
        protected UserAction mFacebookShareAction;
        /// <summary>
        /// Pending action for the Twitter page; only OnTwitterSharedPageChange completes it.
        /// </summary>
        protected UserAction mTwitterShareAction;
        /// <summary>
        /// Content id of the latest share; completion uses the action's own ContentId instead of
        /// this field.
        /// </summary>
        protected int mContentId;

        /// <summary>
        /// aUrl is inserted into the share URL as given, and the action is stored before the page
        /// opens so the first URL callback can already see it.
        /// </summary>
        protected virtual void ShareUrlOnFacebook(string aUrl, UserAction aAction, int aContentId)
        {
            Console.WriteLine($"Sharing: http://facebook.com/sharer.php?m2w&u={aUrl}");
            mFacebookShareAction = aAction;
            mContentId = aContentId;
			CydeRio_App.INSTANCE.ShowIFrame($@"http://facebook.com/sharer.php?m2w&u={aUrl}", OnFacebookSharedPageChange);

        }

        protected virtual void ShareUrlOnTwitter(string aUrl, string aText, string aRelated, UserAction aAction, int aContentId)
        {
            mTwitterShareAction = aAction;
            mContentId = aContentId;
            // Url and text are percent-encoded with EscapeDataString, so a text of "a b" goes into
            // the query as "a%20b".
            CydeRio_App.INSTANCE.ShowIFrame($@"http://twitter.com/share/?url={System.Uri.EscapeDataString(aUrl)}" + $@"&text={System.Uri.EscapeDataString(aText)}", OnTwitterSharedPageChange);
        }


        protected virtual void Share(Content c, UserAction aAction)
        {
            mContentId = c.Id;
            mFacebookShareAction = aAction;

            Intent sharingIntent = new Intent(Intent.ActionSend);
            sharingIntent.SetType("text/plain");
            sharingIntent.PutExtra(Intent.ExtraSubject, c.Name);
            // Text is the share location, the integer value of SHARE_TYPE.ITERATORSINGLE, a slash
            // and the content id, so id 42 ends in "/42" after that enum value.
            sharingIntent.PutExtra(Intent.ExtraText, Config.APP_SHARE_LOCATION + (Int32) Config.SHARE_TYPE.ITERATORSINGLE + "/" + c.Id);
            sharingIntent.AddFlags(ActivityFlags.ClearWhenTaskReset);
            // Every share in this class uses request code 0, and OnActivityResult does not tell
            // them apart.
            StartActivityForResult(sharingIntent, 0);
        }



        protected virtual void NativeShare(string aUrl, UserAction aAction, Content aContent)
        {
            // Uses the content's SocialDescription as the text placed before the link.
            NativeShare(aUrl, aContent.SocialDescription, aAction, aContent);
        }


        protected virtual void NativeShare(string aUrl, string aDescription, UserAction aAction, Content aContent)
        {
            mFacebookShareAction = aAction;
            mContentId = aContent.Id;
            // Building and starting the intent is posted to the UI thread, so this overload can be
            // called from another thread; the fields above are set on the caller's thread before
            // that post.
            RunOnUiThread(() => {
                Intent sharingIntent = new Intent(Intent.ActionSend);
                sharingIntent.SetType("text/plain");
                sharingIntent.PutExtra(Intent.ExtraSubject, aContent.Name);
                // Description, two spaces, then the share location and aUrl; here aUrl takes the
                // place that the content id has in Share.
                sharingIntent.PutExtra(Intent.ExtraText, aDescription + "  " + Config.APP_SHARE_LOCATION + (Int32)Config.SHARE_TYPE.ITERATORSINGLE + "/" + aUrl);
                sharingIntent.AddFlags(ActivityFlags.ClearWhenTaskReset);
                StartActivityForResult(sharingIntent, 0);
            });
        }


        protected virtual void CustomShare(string aName, string aDescription, UserAction aAction)
        {
            // Sets no content id, so mContentId keeps the value from the previous share.
            mFacebookShareAction = aAction;
            RunOnUiThread(() => {
                Intent sharingIntent = new Intent(Intent.ActionSend);
                sharingIntent.SetType("text/plain");
                sharingIntent.PutExtra(Intent.ExtraSubject, aName);
                sharingIntent.PutExtra(Intent.ExtraText, aDescription);
                sharingIntent.AddFlags(ActivityFlags.ClearWhenTaskReset);
                StartActivityForResult(sharingIntent, 0);
            });


        }

        public virtual void ShareCustomUrl(string aUrl, string aName, string aDescription, UserAction aAction)
        {

            mFacebookShareAction = aAction;
            RunOnUiThread(() => {
                Intent sharingIntent = new Intent(Intent.ActionSend);
                sharingIntent.SetType("text/plain");
                sharingIntent.PutExtra(Intent.ExtraSubject, aName);
                // The URL is appended as given, with no share-location prefix, after two spaces.
                sharingIntent.PutExtra(Intent.ExtraText, aDescription + "  " + aUrl);
                sharingIntent.AddFlags(ActivityFlags.ClearWhenTaskReset);
                StartActivityForResult(sharingIntent, 0);

            });
        }
        protected string mTwitterDescription = "";
        protected string mTwitterName = "";
        protected string mFacebookDescription = "";
        protected string mFacebookName = "";



        public override void Refresh(object sender, EventArgs e)
        {
            base.Refresh(sender, e);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum]Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Runs for any request and result code, and the action stays stored afterwards, so
            // each later activity result while logged in completes it again; nothing happens for a
            // guest.
            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn() && mFacebookShareAction != null)
            {
                mFacebookShareAction.Complete(mFacebookShareAction.ContentId);
            }

        }

        protected void OnFacebookSharedPageChange(string aUrl)
        {
            Console.WriteLine(aUrl);

            // Completion needs a logged-in user, a URL containing the Android marker from Config
            // and a pending action; aUrl must be non-null once the user is logged in, because
            // Contains is called on it.
            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn() && aUrl.Contains(Config.FACEBOOK_ONCOMPLETESTRING_ANDROID) && mFacebookShareAction != null)
            {
                mFacebookShareAction.Complete(mFacebookShareAction.ContentId);
            }
        }

        protected void OnTwitterSharedPageChange(string aUrl)
        {
            Console.WriteLine(aUrl);

            // Same check as the Facebook handler, with the Twitter marker and the Twitter action.
            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn() && aUrl.Contains(Config.TWITTER_ONCOMPLETESTRING_ANDROID) && mTwitterShareAction != null)
            {
                mTwitterShareAction.Complete(mTwitterShareAction.ContentId);
            }
        }
    }




}
