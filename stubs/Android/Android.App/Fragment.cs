// Stand-in for Android.App.Fragment, DialogFragment and FragmentManager (Mono.Android): a fragment
// is attached to its activity, creates its view, and follows the plain fragment lifecycle.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; private set; }
        public View View { get; private set; }
        public int Id { get; internal set; }
        public string Tag { get; internal set; }
        public bool IsAdded { get { return Activity != null; } }

        public virtual void OnAttach(Activity aActivity) { }
        public virtual void OnCreate(Bundle aSavedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater aInflater, ViewGroup aContainer, Bundle aSavedInstanceState) { return null; }
        public virtual void OnActivityCreated(Bundle aSavedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle aOutState) { }
        public virtual void OnActivityResult(int aRequestCode, Result aResultCode, Android.Content.Intent aData) { }

        public void StartActivity(Android.Content.Intent aIntent) { Activity.StartActivity(aIntent); }
        public void StartActivityForResult(Android.Content.Intent aIntent, int aRequestCode) { Activity.StartActivityForResult(aIntent, aRequestCode); Activity.mResultFragment = this; }

        /// <summary>
        /// The whole lifecycle up to OnResume runs at once, whatever state the activity is in; in
        /// Mono.Android, a fragment only moves as far as its activity's state.
        /// </summary>
        internal View PerformAdd(Activity aActivity, ViewGroup aContainer)
        {
            Activity = aActivity;
            OnAttach(aActivity);
            OnCreate(null);
            View = OnCreateView(aActivity.LayoutInflater, aContainer, null);
            OnActivityCreated(null);
            OnStart();
            OnResume();
            return View;
        }

        internal void PerformRemove()
        {
            OnPause(); OnStop(); OnDestroyView(); OnDestroy(); OnDetach();
            Activity = null;
        }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle aSavedInstanceState) { return new Dialog(Activity); }

        /// <summary>
        /// The fragment is added, created and shown before Show returns; in Mono.Android, Show
        /// commits a fragment transaction that runs later.
        /// </summary>
        public void Show(FragmentManager aManager, string aTag)
        {
            aManager.Add(this, 0, aTag);
            PerformAdd(aManager.Activity, null);
            Dialog = OnCreateDialog(null);
            Dialog.DismissEvent += (s, e) => aManager.Remove(this);
            Dialog.Show();
        }

        public void Dismiss() { Dialog?.Dismiss(); }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> mFragments = new List<Fragment>();

        internal FragmentManager(Activity aActivity) { Activity = aActivity; }

        internal Activity Activity { get; private set; }

        internal void Add(Fragment aFragment, int aId, string aTag)
        {
            aFragment.Id = aId; aFragment.Tag = aTag;
            mFragments.Add(aFragment);
        }

        internal void Remove(Fragment aFragment)
        {
            if (mFragments.Remove(aFragment) && aFragment.IsAdded) aFragment.PerformRemove();
        }

        public Fragment FindFragmentById(int aId) { return mFragments.Find(f => f.Id == aId); }
        public Fragment FindFragmentByTag(string aTag) { return mFragments.Find(f => f.Tag == aTag); }

        /// <summary>
        /// For the layout inflater: a &lt;fragment android:name="..."&gt; element. Creates the fragment
        /// (framework or support) in the activity of the context, adds it to the activity's fragment manager,
        /// and hands back the fragment's view (null if the class is not a fragment or the context no activity).
        /// </summary>
        public static View CreateFromLayout(Android.Content.Context aContext, string aClassName, int aId, string aTag, ViewGroup aParent)
        {
            var activity = aContext as Activity;
            Type type = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if ((type = asm.GetType(aClassName)) != null) break;
            if (activity == null || type == null) return null;
            var instance = Activator.CreateInstance(type, true);
            if (instance is Fragment f)
            {
                activity.FragmentManager.Add(f, aId, aTag);
                return f.PerformAdd(activity, aParent);
            }
            if (instance is Android.Support.V4.App.Fragment sf && activity is Android.Support.V4.App.FragmentActivity fa)
            {
                fa.SupportFragmentManager.Add(sf, aId, aTag);
                return sf.PerformAdd(fa, aParent);
            }
            return null;
        }
    }
}
