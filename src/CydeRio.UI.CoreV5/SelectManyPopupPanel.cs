/*
 * An activity that shows a list of names, each with a check mark, lets the user toggle them, and
 * exposes the flags through Selected. SetOptions keeps the two caller lists, which are indexed in
 * parallel, and binds a nested adapter that reads both of them through the panel. Tapping a row
 * flips its flag in place in that shared list, so the list the caller passed in changes too. The
 * save button and a background tap both only raise onClose; the caller reads Selected afterwards.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BrateLin;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myZALVALIN")]
    public class SelectManyPopupPanel : Activity
    {
        // MARK: Constants
        public const int TABLEVIEW 			= 10;
        public const int CLOSEBUTTON 		= 20;
        public const int LINEARLAYOUTSAVE 	= 40;

        // MARK: Fields
        protected List<string> mNames;
        protected List<bool> mOptions;
        
        protected LinearLayout mSaveButton;

        // MARK: Properties
        public List<bool> Selected
        {
            get
            {
                // Returns the same list object passed to SetOptions, holding the toggles made so
                // far.
                return mOptions;
            }
        }

        // MARK: Events
        public event OnUserInput_Empty onClose;

        // MARK: Public Methods
        public void SetOptions(List<string> aNames, List<bool> aOptions)
        {
            mNames = aNames;
            mOptions = aOptions;
            // The adapter keeps the panel rather than the lists, so it always reads the panel's
            // current mNames and mOptions.
            SelectManyAdapter selectAdapter = new SelectManyAdapter(LayoutInflater, this);

            ListView tableView = Utils.CastedViewWithTag<ListView>(this, TABLEVIEW);
            tableView.Adapter = selectAdapter;
            
            mSaveButton = Utils.CastedViewWithTag<LinearLayout>(this, LINEARLAYOUTSAVE);
            mSaveButton.Click += OnSavePressed;
            
            FindViewById<LinearLayout>(Resource.Id.popup_selectmany_bg).Click += BgClicked;
        }

        private void BgClicked(object sender, EventArgs e)
        {
            if(onClose != null)
            {
                onClose();
            }
        }

        //MARK: // Protected and Virtual Methods
        private void OnSavePressed(object sender, EventArgs e)
        {
            // Saving only raises onClose, because each toggle has already been written into
            // mOptions.
            if(onClose != null)
            {
                onClose();
            }
        }

        // MARK: Delegates
        public class SelectManyAdapter : BaseAdapter<string>
        {
            protected LayoutInflater mLayoutInflator;
            protected SelectManyPopupPanel mPanel;

            public SelectManyAdapter(LayoutInflater aLayourInflator, SelectManyPopupPanel aPanel)
            {
                mLayoutInflator = aLayourInflator;
                mPanel = aPanel;
            }

            public override long GetItemId(int position)
            {
                // Row ids are simply the positions.
                return position;
            }
            
            public override int Count
            {
                get
                {
                    // The count comes from mNames alone, so mOptions needs at least as many
                    // entries or GetView and the toggle throw on the index.
                    return mPanel.mNames.Count;
                }
            }
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                string name = mPanel.mNames[position];
                bool selected = mPanel.mOptions[position];

                // A recycled row keeps its old tag and handler; both are reset below so the row
                // answers for its current position.
                View view = convertView;
                if (view == null)
                {
                    view = mLayoutInflator.Inflate(Resource.Layout.list_row_selectmany, parent, false);
                }

                view.Tag = position;
                LinearLayout rowContainer = view.FindViewById<LinearLayout>(Resource.Id.list_row_selectmany_container);

                // The position goes on the container because it is the click sender, which is how
                // resourceSelected finds the option to flip.
                rowContainer.Tag = position;
                // Removing before adding leaves a recycled container with exactly one handler;
                // without it each rebind would add another toggle, and an even number would cancel
                // out.
                rowContainer.Click -= resourceSelected;
                rowContainer.Click += resourceSelected;

                rowContainer.FindViewById<TextView>(Resource.Id.list_row_selectmany_textview).Text = name;

                if (selected)
                {
                    rowContainer.FindViewById<ImageView>(Resource.Id.list_row_selectmany_imageview_checked).Visibility = Android.Views.ViewStates.Visible;
                }
                else
                {
                    rowContainer.FindViewById<ImageView>(Resource.Id.list_row_selectmany_imageview_checked).Visibility = Android.Views.ViewStates.Invisible;
                }

                return view;
            }

            void resourceSelected(object sender, EventArgs e)
            {
                int position = -1;

                // The tag is a boxed int, so ToString then TryParse recovers it: tag 3 gives "3"
                // and position 3. A missing tag becomes an empty string, the parse fails and
                // nothing changes.
                if (int.TryParse(((View)sender).Tag?.ToString() ?? "", out position))
                {
                    // Flips the shared flag and updates only this row's check mark, without asking
                    // the list to rebind.
                    mPanel.mOptions[position] = !mPanel.mOptions[position];

                    if (mPanel.mOptions[position])
                    {
                        ((LinearLayout)sender).FindViewById<ImageView>(Resource.Id.list_row_selectmany_imageview_checked).Visibility = Android.Views.ViewStates.Visible;
                    }
                    else
                    {
                        ((LinearLayout)sender).FindViewById<ImageView>(Resource.Id.list_row_selectmany_imageview_checked).Visibility = Android.Views.ViewStates.Invisible;
                    }
                }
            }

            public override string this[int position]
            {
                get { return mPanel.mNames[position]; }
            }
        }
    }
}
