/*
 * Lets a signed-in user write a titled post with an optional photo and send it to the
 * content-create API. Views are looked up by numeric tag once the layout is set. Text changes
 * toggle the post button, and the attach button opens a gallery picker or the camera, whose
 * picture is shrunk into JPEG bytes. Pressing post checks the text and the login, uploads the
 * image first when bytes exist, then sends a form of title, description, tags, bucket and actions.
 * A success reply completes the configured action and opens the new content card, so SetOptions
 * must have supplied the buckets and action ids before posting.
 */
using Android.App;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using Plugin.Media;
using Plugin.Vibrate.Abstractions;
using System;
using RestSharp;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Plugin.Media.Abstractions;
using Newtonsoft.Json;
using Android.Provider;
using Android.Content.Res;
using BrateLin;
using BrateLin.Activities;
using CydeRio.Core;
using Plugin.Permissions;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "", HardwareAccelerated = false)]
    public class ContentCreatePanel : BaseActivity, ICreateContentPanel
    {
        /// <summary>
        /// Numeric view tags that the layout must put on its views, because SetupUI finds each view
        /// by one of these values rather than by resource id.
        /// </summary>
        public const int POSTHURDLEBUTTON = 10;
        public const int ATTACHIMAGEBUTTON = 20;
        public const int ATTACHIMAGEBUTTONCONTAINER = 50;
        public const int ATTACHIMAGEICON = 30;
        public const int CAPTUREDIMAGE = 40;
        public const int CONTROLSVIEW = 60;
        public const int DESCRIPTIONTEXT = 70;
        public const int TITLETEXT = 80;
        public const int WEBVIEW = 90;

        protected bool mDescriptionBeganTyping = false;

        /// <summary>
        /// JPEG bytes of the resized attached image; when this is non-null, posting uploads the
        /// image before sending the content.
        /// </summary>
        protected byte[] mBitmapData = null;
        protected string mInitialDescription = null;

        protected List<string> mBuckets;
        protected List<string> mTags;
        protected Tag mContentTag;
        /// <summary>
        /// Id of the user action to complete once the post is created; -1 means no action is
        /// completed.
        /// </summary>
        protected int mCreateActionId;
        protected int mContentTagType;

        protected List<string> mActionIds;

        protected WebView webView;
        protected EditText mTitleText;
        protected EditText mDescriptionText;
        protected LinearLayout mLinearLayoutButtonPostHurdle;
        protected LinearLayout mLinearLayoutAttachImage;
        protected ImageView mImageViewAttachedImage;
        protected WebView mWebView;
        protected Android.Graphics.Bitmap mAttachImageBitmap;

        /// <summary>
        /// Stores the posting context; mBuckets must hold at least one entry before posting,
        /// because only mBuckets[0] is sent and an empty or null list throws there.
        /// </summary>
        public virtual void SetOptions(List<string> aActionIds, int aCreateActionId, int aContentTagType, Tag aContentTag, List<string> aBuckets, List<string> aTags)
        {
            mActionIds = aActionIds;
            mCreateActionId = aCreateActionId;
            mContentTag = aContentTag;
            mBuckets = aBuckets;
            mTags = aTags;
            mContentTagType = aContentTagType;
        }

        /// <summary>
        /// Inflation and view wiring run together on the UI thread, and SetupUI runs only after
        /// base.SetContentView, because the tag lookups need the inflated views to exist.
        /// </summary>
        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                base.SetContentView(layoutResID);

                SetupUI();

            });
        }

        protected void SetupUI()
        {
            mTitleText = Utils.CastedViewWithTag<EditText>(this, ContentCreatePanel.TITLETEXT);
            mDescriptionText = Utils.CastedViewWithTag<EditText>(this, ContentCreatePanel.DESCRIPTIONTEXT);

            mLinearLayoutButtonPostHurdle = Utils.CastedViewWithTag<LinearLayout>(this, ContentCreatePanel.POSTHURDLEBUTTON);

            mWebView = Utils.CastedViewWithTag<WebView>(this, ContentCreatePanel.WEBVIEW);
            mImageViewAttachedImage = Utils.CastedViewWithTag<ImageView>(this, ContentCreatePanel.CAPTUREDIMAGE);
            mLinearLayoutAttachImage = Utils.CastedViewWithTag<LinearLayout>(this, ContentCreatePanel.ATTACHIMAGEBUTTON);

            // Both text fields share one handler, so editing either field re-checks whether the
            // post button can be enabled.
            mLinearLayoutAttachImage.Click += OnAttachImagePressed;
            mTitleText.TextChanged += OnEditText_TextChanged;
            mDescriptionText.TextChanged += OnEditText_TextChanged;
            mTitleText.KeyPress += OnEditTextKeyPressed;
            mDescriptionText.KeyPress += OnEditTextKeyPressed;
            mLinearLayoutButtonPostHurdle.Click += OnCreateContent;

            GetHtml();
            SetupWebView();
        }

        protected virtual void OnAttachImagePressed(Object sender, EventArgs e)
        {
            String[] items = new String[] { "Choose Image", "Take Image", "Cancel" };

            var builder = new AlertDialog.Builder(this);
            builder.SetTitle("Attach Image");
            // Which is the index of the tapped item: 0 picks from the gallery, 1 opens the camera,
            // and Cancel only closes the dialog.
            builder.SetItems(items, (innersender, innerargs) =>
            {

                switch (innerargs.Which)
                {
                    case 0:
                        ChooseNewImage();
                        break;
                    case 1:
                        TakePicture();
                        break;
                    case 2:
                    case 3:
                        break;
                }
            });
            builder.Create().Show();
        }

        /// <summary>
        /// Cancelling the picker yields a null file, which leaves the current attachment unchanged.
        /// </summary>
        protected virtual async void ChooseNewImage()
        {
            var file = await CrossMedia.Current.PickPhotoAsync();
            if (file != null)
            {
                OnBitmapChosen(file.Path);
            }
        }

        protected virtual async void TakePicture()
        {
            // Without a camera the call returns without any message to the user.
            if (!CrossMedia.Current.IsCameraAvailable)
            {
                return;
            }

            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
            {
                Directory = "CH",
                Name = "PictureCapture.jpg",
            });
            if (file != null)
            {
                OnBitmapChosen(file.Path);
            }
        }

        /// <summary>
        /// Shows the full loaded image on screen but keeps a separate copy for upload, resized with
        /// 800 by 800 limits and compressed as JPEG at quality 80; choosing again replaces both the
        /// preview and mBitmapData.
        /// </summary>
        public async void OnBitmapChosen(string aPath)
        {
            mAttachImageBitmap = await AndroidTools.LoadLargeImage(aPath);
            mImageViewAttachedImage.SetImageBitmap(mAttachImageBitmap);
            mImageViewAttachedImage.Visibility = ViewStates.Visible;

            Android.Graphics.Bitmap bm = AndroidTools.GetResizedBitmap(mAttachImageBitmap, 800, 800);
            MemoryStream ms = new MemoryStream();
            bm.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 80, ms);
            mBitmapData = ms.ToArray();
        }

        protected async override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Enter closes the soft keyboard; every other key is marked unhandled so the EditText
        /// still processes it as normal typing.
        /// </summary>
        protected virtual void OnEditTextKeyPressed(Object sender, View.KeyEventArgs e)
        {
            if (e != null)
            {
                if (e.KeyCode == Keycode.Enter)
                {
                    var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(((EditText)sender).ApplicationWindowToken, HideSoftInputFlags.NotAlways);
                }
                else
                {
                    e.Handled = false;
                }
            }
        }

        protected virtual void OnCreateContent(System.Object sender, System.EventArgs e)
        {
            CreateContent_Create();
        }

        protected virtual void CreateContent_SendContent()
        {
            CreateContent_SendContent(mTitleText.Text, mDescriptionText.Text, null, null);
        }

        protected virtual void OnEditText_TextChanged(Object sender, Android.Text.TextChangedEventArgs e)
        {
            // The post button is enabled only while both title and description hold non-whitespace
            // text; for example a title of "Run" with a description of "   " keeps it disabled.
            if (!String.IsNullOrWhiteSpace(mTitleText.Text) && !String.IsNullOrWhiteSpace(mDescriptionText.Text))
            {
                mLinearLayoutButtonPostHurdle.Enabled = true;
            }
            else
            {
                mLinearLayoutButtonPostHurdle.Enabled = false;
            }
        }

        protected virtual void SetupWebView()
        {
            string lHtml = GetHtml();
            SetUpWebview(mWebView, lHtml, "DatPostie");
        }

        protected virtual string GetHtml()
        {
            string htmlBody = "<div class='post_content'><span class='webviewtitle'>" + CydeRio.Core.Lang.SECTIONHEADER_POSTHURDLE + "</span>" + CydeRio.Core.Lang.DESCRIPTION_POSTHURDLE + "</div>";

            string[] lCssStyles = { "Project.css" };
            CydeRio_WebHelper lWebHelper = new CydeRio_WebHelper(null, lCssStyles, "", "", htmlBody);

            return lWebHelper.GetHTML();
        }

        /// <summary>
        /// Entry point for the post button. A description containing the exact text "&lt;script"
        /// shows an error dialog and stops before tracking or any network call. When the user is
        /// not logged in, RequireLogin receives a callback that re-runs this whole method, so the
        /// script check and the upload decision happen again after login.
        /// </summary>
        public virtual void CreateContent_Create()
        {
            if (mDescriptionText.Text.Contains("<script"))
            {
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle("Illegal Input");
                builder.SetMessage("You entered illegal text, please revise your message and try again.");
                builder.SetPositiveButton("OK", (a, b) => { });
                builder.Show();
                return;
            }
            CydeRio_Tracker.TrackEvent("Interaction", "Post", "Tap");

            CydeRio_Services.INSTANCE.api.ClearUrlCache();

            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                if (mBitmapData != null)
                {
                    CydeRio_App.INSTANCE.ShowLoadingPanel("Uploading Image");
                    // The upload response continues in CreateContent_OnUploadComplete; a failure
                    // goes to OnError, which replaces the loading message and hides it.
                    CydeRio_Services.INSTANCE.UploadPhoto(mBitmapData, 500, 1500, CreateContent_OnUploadComplete, OnError);
                }
                else
                {
                    CydeRio_App.INSTANCE.ShowLoadingPanel("Posting");
                    CreateContent_SendContent();
                }
            }
            else
            {
                CydeRio_App.INSTANCE.RequireLogin(() => { CreateContent_Create(); });
            }
        }

        /// <summary>
        /// Reads the uploaded picture's URLs from the "large_image" and "small_image" fields, then
        /// sends the post on the UI thread because it reads the EditText values.
        /// </summary>
        protected virtual void CreateContent_OnUploadComplete(Newtonsoft.Json.Linq.JToken aOnComplete)
        {
            CydeRio_App.INSTANCE.ChangeLoadingPanel("Posting");

            CydeRio_Tools.RunOnUIThread(() =>
            {
                string lImgUrl = (string)aOnComplete["large_image"];
                string lIconUrl = (string)aOnComplete["small_image"];
                CreateContent_SendContent(mTitleText.Text, mDescriptionText.Text, lImgUrl, lIconUrl);
            });
        }

        protected virtual void OnError(string aOnError)
        {
            CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel(aOnError, 1000);
        }

        /// <summary>
        /// Builds the tags JSON array. The panel's own content tag comes first when set, followed
        /// by one entry per hashtag in the description, each typed with mContentTagType. For "Ran
        /// 5k #run #fast #run" the result holds the content tag, then run, fast and run; duplicates
        /// are kept. The lookbehind takes only word characters after '#', so "#fun-day" yields just
        /// "fun".
        /// </summary>
        protected Newtonsoft.Json.Linq.JArray ParseTags(string aDescription)
        {
            Newtonsoft.Json.Linq.JArray lTags = new Newtonsoft.Json.Linq.JArray();

            var lContentTag = new Newtonsoft.Json.Linq.JObject();

            if (mContentTag != null)
            {
                lContentTag.Add("tag_name", mContentTag.Name);
                lContentTag.Add("tag_type", mContentTag.Type);
                lTags.Add(lContentTag);
            }

            Regex lRegex = new Regex(@"(?<=#)\w+");
            System.Text.RegularExpressions.MatchCollection lMatchCollection = lRegex.Matches(aDescription);
            if (lMatchCollection.Count > 0)
            {
                foreach (System.Text.RegularExpressions.Match match in lMatchCollection)
                {
                    Newtonsoft.Json.Linq.JObject lHashTag = new Newtonsoft.Json.Linq.JObject();
                    lHashTag.Add("tag_name", match.ToString());
                    lHashTag.Add("tag_type", mContentTagType);
                    lTags.Add(lHashTag);
                }
            }

            return lTags;
        }

        /// <summary>
        /// Caps the social description at 140 characters plus "...": a 200-character text becomes
        /// 143 characters, while one of exactly 140 is returned unchanged.
        /// </summary>
        protected string GenerateSocialDescription(string aDescription)
        {
            string lDescription = aDescription;
            if (lDescription.Length > 140)
            {
                lDescription = lDescription.Substring(0, 140) + "...";
            }
            return lDescription;
        }

        /// <summary>
        /// Looks up the configured action on the created content and completes it with the new
        /// content id; nothing happens when the id is -1 or the content has no such action.
        /// </summary>
        protected virtual void CompleteContentCreateAction(Content aContent)
        {
            if (mCreateActionId != -1)
            {
                UserAction lAction = aContent.GetActionById(mCreateActionId);
                if (lAction != null)
                {
                    lAction.Complete(aContent.Id, false);
                }
            }
        }

        /// <summary>
        /// Identity by default; subclasses can override it to transform the title and descriptions
        /// before they go into the form.
        /// </summary>
        protected virtual string EncodeString(string aString)
        {
            return aString;
        }

        /// <summary>
        /// Hook for subclasses to add form fields; it runs after the standard fields are added, so
        /// a subclass can read them from the dictionary.
        /// </summary>
        protected virtual void AddAdditionalParams(Dictionary<string, string> aDict)
        {
        }

        protected virtual void CreateContent_SendContent(string aTitle, string aDescription, string aLargeImage, string aSmallImage)
        {
            CydeRio_App.INSTANCE.ShowLoadingPanel(CydeRio.Core.Lang.LOADING_POSTHURDLE);

            List<string> lActions = mActionIds;
            // The social text is cut from the raw description before encoding, so the
            // 140-character limit applies to the unencoded text.
            string lSocialDescription = GenerateSocialDescription(aDescription);
            string lOriginalDescription = aDescription;

            Dictionary<string, string> lDict = new Dictionary<string, string>();

            aTitle = EncodeString(aTitle);
            aDescription = EncodeString(aDescription);
            lSocialDescription = EncodeString(lSocialDescription);
            lDict.Add("content_name", aTitle);
            lDict.Add("content_social_description", lSocialDescription);
            lDict.Add("content_description", aDescription);
            lDict.Add("content_author", CydeRio_App.INSTANCE.currentUser.Id.ToString());

            // parse tags
            lDict.Add("tags_by_type", ParseTags(lOriginalDescription).ToString(Formatting.None));

            if (aLargeImage != null)
            {
                lDict.Add("content_image", aLargeImage);
            }
            if (aSmallImage != null)
            {
                lDict.Add("content_icon", aSmallImage);
            }

            lDict.Add("buckets", mBuckets[0]);
            // All action ids are joined into one comma-separated value, for example "4,9,12".
            lDict.Add("actions", String.Join(",", lActions));

            AddAdditionalParams(lDict);

            CydeRio_Services.INSTANCE.api.Request(CydeRio_Api.API_CONTENT_CREATE, lDict, (response) =>
            {
                CydeRio_Services.INSTANCE.ResetPageStates();
                // Success is tested against the string "true"; any other value shows the server's
                // message and hides the loading panel after 3000.
                if ((String)response["success"] == "true")
                {
                    Content c = new Content(response["content"]);
                    CompleteContentCreateAction(c);

                    CydeRio_App.INSTANCE.ChangeLoadingPanel(CydeRio.Core.Lang.LOADING_SUCCESS);
                    CydeRio_App.INSTANCE.HideLoadingPanel();
                    // Opens the new post by its content-card interface number followed by the id
                    // returned from the server.
                    CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)CydeRio_UI.Interface_ID.CONTENT_CARD + "/" + c.Id);
                }
                else
                {
                    CydeRio_App.INSTANCE.ChangeLoadingPanel((String)response["message"]);
                    CydeRio_App.INSTANCE.HideLoadingPanel(3000);
                }
            });
        }
    }
}
