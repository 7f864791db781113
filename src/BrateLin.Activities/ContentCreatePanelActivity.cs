/*
 * Builds and posts a new item with a title, a description and optional prayer categories. OnCreate
 * wires the views and renders an HTML header into the WebView. It also copies each prayer-category
 * tag from Config.TAGS into mSelectedTags, unselected. The categories button shows only while the
 * prayer toggle is on and opens a multi-select popup; its choices are written back into those tags
 * by index. The post button is enabled only while both text fields hold non-blank text. Post sends
 * the fields, mBucket, an action list and the selected tag ids to the create API, and on success
 * navigates to the new item's card page.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using CydeRio.Core;
using CydeRio.UI.CoreV5;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using System.Collections.Generic;
using System.Web;
using Android.Text;
using Android.Webkit;
using Java.Util;
using Java.Text;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Square.Picasso;
using Android;
using Android.Support.V4.App;
using Android.Provider;
using Android.Graphics;
using Newtonsoft.Json.Linq;
using Android.Media;

namespace BrateLin.Activities
{
    [Activity(Label = "", HardwareAccelerated = false)]
    public class ContentCreatePanelActivity : BaseActivity, ICreateContentPanel
    {
        
        EditText mEditTextHurdleTitle;
        EditText mEditTextHurdleDescription;
        Spinner _spinnerHurdleCategory;

        LinearLayout mLinearLayoutButtonPostHurdle;
        LinearLayout mLinearLayoutButtonCategories;
        
        TextView _textViewPostHurdle;
        
        WebView mWebView;

        protected ToggleButton mToggleButtonPrayer;
        
        /// <summary>
        /// Working list of category tags in which Preferred marks the user's picks. Its order must
        /// match the popup's option order.
        /// </summary>
        protected List<Tag> mSelectedTags;
        protected SelectManyPopupPanel mPopup;
        
        /// <summary>
        /// Sent unchanged as the "buckets" parameter when posting; only SetBucket assigns it.
        /// </summary>
        protected string mBucket;
        protected string mTag;
        

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ContentCreatePanelMainLayout);
            PrepareControls();
            BuildTagsList();
        }

        public void BuildTagsList()
        {
            mSelectedTags = new List<Tag>();
            // Keeps only prayer-category tags. Each is rebuilt from its RawData and starts
            // unselected.
            foreach (Tag lSourceTag in Config.TAGS)
            {
                if (lSourceTag.Type == Custom_App.TAGTYPE_PRAYERCATEGORY)
                {
                    Tag lTag = new Tag(lSourceTag.RawData);
                    lTag.Preferred = false;
                    mSelectedTags.Add(lTag);
                }
            }
        }
        

        public void SetBucket(string aBucket)
        {
            mBucket = aBucket;
        }

        public void SetTags(string aTag)
        {
            mTag = aTag;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        
        public override void OnBackPressed()
        {
            base.Parent.OnBackPressed();
        }

        public void SetContent(Content aContent)
        {
            RunOnUiThread(() =>
            {
                SetupUI();
            });
        }
        

        private void PrepareControls()
        {      
            mEditTextHurdleTitle = FindViewById<EditText>(Resource.Id.editTextHurdleTitle);  
            mEditTextHurdleDescription = FindViewById<EditText>(Resource.Id.editTextHurdleDescription);
            mLinearLayoutButtonPostHurdle = FindViewById<LinearLayout>(Resource.Id.linearLayoutButtonPostHurdle);
            mLinearLayoutButtonCategories = FindViewById<LinearLayout>(Resource.Id.linearLayoutButtonCategories);
            
            // Both fields feed one handler, so the post button's state follows both texts.
            mEditTextHurdleTitle.TextChanged += OnEditText_TextChanged;
            mEditTextHurdleDescription.TextChanged += OnEditText_TextChanged;
                        
            mEditTextHurdleTitle.KeyPress += OnEditTextKeyPressed;
            
            mWebView = FindViewById<WebView>(Resource.Id.webView);
            
            mToggleButtonPrayer = FindViewById<ToggleButton>(Resource.Id.toggleButtonPrayer);
            
            // Categories can be chosen only while the prayer toggle is checked; the button starts
            // hidden a few lines below.
            mToggleButtonPrayer.Click += delegate (object o, EventArgs e) {
                if (mToggleButtonPrayer.Checked) {
                    mLinearLayoutButtonCategories.Visibility = ViewStates.Visible;
                } else {
                    mLinearLayoutButtonCategories.Visibility = ViewStates.Gone;
                }
            };
                                              
            mLinearLayoutButtonPostHurdle.Click += OnPostHurdleClicked;
            mLinearLayoutButtonCategories.Click += OnCategoriesClicked;
            mLinearLayoutButtonCategories.Visibility = ViewStates.Gone;
            
            // Header markup built from localized strings, then wrapped by Custom_WebHelper with
            // Project.css before it is shown.
            string lHtml = "<p><span class='webviewtitle'>" + Lang.SECTIONHEADER_POSTHURDLE + "</span></br>"+Lang.DESCRIPTION_POSTHURDLE+"</p>";
            string lHtmlString = new Custom_WebHelper(null, new string[] { "Project.css" }, "", "", lHtml).GetHTML();
            SetUpWebview(mWebView, lHtmlString, Lang.SECTIONHEADER_POSTHURDLE);
            
            SetLang();
                        
        }

        /// <summary>
        /// Enter in the title field only hides the soft keyboard. Every other key is marked
        /// unhandled so normal typing reaches the field.
        /// </summary>
        private void OnEditTextKeyPressed(object sender, View.KeyEventArgs e) {
            if (e != null) {
                if (e.KeyCode == Keycode.Enter) {
                   InputMethodManager manager = (InputMethodManager)GetSystemService (Android.App.Activity.InputMethodService);
                   manager.HideSoftInputFromWindow ((sender as EditText).ApplicationWindowToken, HideSoftInputFlags.NotAlways);
                } else {
                    e.Handled = false;
                }
            }
        }

        private void OnPostHurdleClicked(object sender, System.EventArgs e)
        {
            Post();
        }

        /// <summary>
        /// Builds parallel label and selection lists from mSelectedTags, so popup option i
        /// corresponds to mSelectedTags[i].
        /// </summary>
        private void OnCategoriesClicked(object sender, System.EventArgs e) {
            
            List<string> labels = new List<string>();
            List<bool> selecteds = new List<bool>();
            for (int i = 0; i < mSelectedTags.Count; i++) {
                Tag tag = mSelectedTags[i];
                labels.Add(tag.Name);
                selecteds.Add(tag.Preferred);
            }
            
            // The popup is created from its name, given its layout, subscribed to before its
            // options are set, and then shown as a message view.
            ViewActivityHolder holder = AndroidTools.GetActivityFromString("SelectManyPopupPanel", typeof(SelectManyPopupPanel));
            mPopup = (SelectManyPopupPanel) holder.Activity;
            mPopup.SetContentView(Resource.Layout.SelectOnePopupLayout);
            mPopup.onClose += OnChooseCatsPressed_OnChoose;
            mPopup.SetOptions(labels, selecteds);
            ProjectMainActivity.PINSTANCE.ShowMessage(holder.View);
        }
        
        /// <summary>
        /// Selected must hold one flag per tag in the same order, or the indexing throws. The
        /// handler is removed and the popup dropped, so each open builds a new one.
        /// </summary>
        protected virtual void OnChooseCatsPressed_OnChoose() {
            
            List<bool> tags = mPopup.Selected;
            for (int i = 0; i < mSelectedTags.Count; i++) {
                mSelectedTags[i].Preferred = tags[i];
            }

            ProjectMainActivity.PINSTANCE.HidePanel(mPopup.FindViewById(Resource.Id.popupRelativeLayoutContainer));
            
            mPopup.onClose -= OnChooseCatsPressed_OnChoose;
            mPopup = null;
            
        }
        
        private void Post()
        {

            String lHurdleTitle = mEditTextHurdleTitle.Text;
            String lHurdleDescription = mEditTextHurdleDescription.Text;

            CydeRio_Tracker.TrackEvent("Interaction", "Post", "Tap");
            
            CydeRio_Services.INSTANCE.api.ClearUrlCache();
            
            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                CydeRio_App.INSTANCE.ShowLoadingPanel(Lang.LOADING_POSTHURDLE);
                
                // Every post gets the complete, add-share and discuss actions, and pray is added
                // only when the prayer toggle is checked. The ids are joined with commas, for
                // example "1,2,3".
                List<string> lActions = new List<string> { Custom_App.ACTION_COMPLETE.ToString(), Custom_App.ACTION_ADDSHARE.ToString(), Custom_App.ACTION_DISCUSS.ToString() };
                if (mToggleButtonPrayer.Checked) {
                    lActions.Add(Custom_App.ACTION_PRAY.ToString());
                }
                
                // Title and description are HTML-encoded, so "A & B" is sent as "A &amp; B".
                Dictionary<string, string> lParams = new Dictionary<string, string>()
                {
                    { "content_name", HttpUtility.HtmlEncode(lHurdleTitle) },
                    { "content_description", HttpUtility.HtmlEncode(lHurdleDescription) },
                    { "content_author", CydeRio_App.INSTANCE.currentUser.Id.ToString() },
                    { "buckets", mBucket },
                    { "actions", String.Join(",", lActions) }
                };

                // Only selected tag ids are sent, as compact JSON: two picks give a two-element
                // array, and no picks give [].
                JArray array = new JArray();
                foreach (Tag t in mSelectedTags) {
                    if (t.Preferred) {
                        array.Add(t.Id);
                    }
                }

                lParams.Add("tags_by_id", array.ToString(Newtonsoft.Json.Formatting.None));
                                
                CydeRio_Services.INSTANCE.api.Request(CydeRio_Api.API_CONTENT_CREATE, lParams, delegate(JToken response)
                {
                    
                    CydeRio_Services.INSTANCE.ResetPageStates();

                    // Success is tested by comparing the "success" field to the string "true".
                    if ((string)response["success"] == "true")
                    {
                        
                        var content = new Content(response["content"]);
                        // The new item's add-share action is completed at once, when the response
                        // includes it.
                        var courtesyAction = content.GetActionById(Custom_App.ACTION_ADDSHARE);
                        if (courtesyAction != null) courtesyAction.Complete(content.Id, false);
                        
                        CydeRio_App.INSTANCE.ChangeLoadingPanel(Lang.LOADING_SUCCESS);
                        CydeRio_App.INSTANCE.HideLoadingPanel();                                                
                        CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)PageTypes.CARD + "/" + content.Id.ToString());
                            
                    } else
                    {
                        // On failure the response's message replaces the loading text, and
                        // HideLoadingPanel is called with 3000.
                        CydeRio_App.INSTANCE.ChangeLoadingPanel((string)response["message"]);
                        CydeRio_App.INSTANCE.HideLoadingPanel(3000);

                    }
                    
                    
                });
            }
            else {
                // After login the callback runs Post again, which reads the fields anew.
                CydeRio_App.INSTANCE.RequireLogin(delegate () {
                    Post();
                });
            }
            
        }

        void OnEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e) {
            // Enabled only when both fields have non-whitespace text; a title with a description
            // made of spaces keeps the button disabled.
            if (! String.IsNullOrWhiteSpace(mEditTextHurdleTitle.Text) && ! String.IsNullOrWhiteSpace(mEditTextHurdleDescription.Text)) {
                mLinearLayoutButtonPostHurdle.Enabled = true;
            } else {
                mLinearLayoutButtonPostHurdle.Enabled = false;
            }
        }
        
        /// <summary>
        /// Virtual so subclasses can change the post button's label.
        /// </summary>
        protected virtual void SetLang() {
            
            TextView lTextViewButton = FindViewById<TextView>(Resource.Id.buttonPostHurdle);
            lTextViewButton.SetText(Lang.BUTTON_POSTHURDLE, TextView.BufferType.Normal);
          
        }
        

        private void SetupUI()
        {
        }       
    }
}
