// Stand-in for Android.Support.V4.App (Xamarin.Android.Support v4): FragmentActivity, Fragment,
// FragmentManager, FragmentStatePagerAdapter and ActivityCompat (every permission is granted).
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager mSupportFragmentManager;
        public FragmentManager SupportFragmentManager
        {
            get { return mSupportFragmentManager ?? (mSupportFragmentManager = new FragmentManager(this)); }
        }
        /// <summary>
        /// The body is empty, so no fragment's OnActivityResult is ever called; the support
        /// library's FragmentActivity passes a result on to the fragment that started the request.
        /// </summary>
        protected override void OnActivityResult(int aRequestCode, Android.App.Result aResultCode, Android.Content.Intent aData) { }
    }

    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; private set; }
        public Android.Views.View View { get; private set; }
        public int Id { get; internal set; }
        public string Tag { get; internal set; }
        public bool IsAdded { get { return Activity != null; } }
        public Android.Content.Context Context { get { return Activity; } }

        public virtual void OnAttach(Android.App.Activity aActivity) { }
        public virtual void OnCreate(Bundle aSavedInstanceState) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater aInflater, ViewGroup aContainer, Bundle aSavedInstanceState) { return null; }
        public virtual void OnActivityCreated(Bundle aSavedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle aOutState) { }
        public virtual void OnActivityResult(int aRequestCode, int aResultCode, Android.Content.Intent aData) { }

        internal Android.Views.View PerformAdd(FragmentActivity aActivity, ViewGroup aContainer)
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

    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> mFragments = new List<Fragment>();
        internal FragmentManager(FragmentActivity aActivity) { Activity = aActivity; }
        internal FragmentActivity Activity { get; private set; }
        internal void Add(Fragment aFragment, int aId, string aTag) { aFragment.Id = aId; aFragment.Tag = aTag; mFragments.Add(aFragment); }
        internal void Remove(Fragment aFragment) { if (mFragments.Remove(aFragment) && aFragment.IsAdded) aFragment.PerformRemove(); }
        public Fragment FindFragmentById(int aId) { return mFragments.Find(f => f.Id == aId); }
        public Fragment FindFragmentByTag(string aTag) { return mFragments.Find(f => f.Tag == aTag); }
        public IList<Fragment> Fragments { get { return mFragments.AsReadOnly(); } }
    }

    /// <summary>A pager adapter whose pages are fragments: a page's fragment is made (GetItem) when the pager asks for it.</summary>
    public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager mManager;

        protected FragmentStatePagerAdapter(IntPtr aHandle, Android.Runtime.JniHandleOwnership aTransfer) { }
        public FragmentStatePagerAdapter(FragmentManager aManager) { mManager = aManager; }

        public abstract Fragment GetItem(int aPosition);

        public override Java.Lang.Object InstantiateItem(ViewGroup aContainer, int aPosition)
        {
            var fragment = GetItem(aPosition);
            mManager.Add(fragment, aContainer != null ? aContainer.Id : 0, "page:" + aPosition);
            // The fragment is attached and run to resumed at once; the support library only queues
            // the add in a transaction that FinishUpdate commits.
            var view = fragment.PerformAdd(mManager.Activity, aContainer);
            if (view != null && aContainer != null && view.Parent == null) aContainer.AddView(view);
            return fragment;
        }

        public override void DestroyItem(ViewGroup aContainer, int aPosition, Java.Lang.Object aObject)
        {
            var fragment = (Fragment)aObject;
            if (fragment.View != null && aContainer != null) aContainer.RemoveView(fragment.View);
            // No saved state is kept, so the page's next InstantiateItem builds a new fragment
            // from scratch; the real adapter saves the fragment's state and restores it when the
            // page returns.
            mManager.Remove(fragment);
        }

        public override void DestroyItem(Android.Views.View aContainer, int aPosition, Java.Lang.Object aObject)
        {
            DestroyItem((ViewGroup)aContainer, aPosition, aObject);
        }

        public override bool IsViewFromObject(Android.Views.View aView, Java.Lang.Object aObject)
        {
            return aObject is Fragment f && f.View == aView;
        }
    }

    public static class ActivityCompat
    {
        /// <summary>
        /// Always false here; Android gives true after the person has denied the permission without
        /// choosing not to be asked again.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity aActivity, string aPermission) { return false; }

        /// <summary>Every permission is granted: the answer comes to the activity's OnRequestPermissionsResult.</summary>
        public static void RequestPermissions(Android.App.Activity aActivity, string[] aPermissions, int aRequestCode)
        {
            // The array's default elements are Permission.Granted (0), so the request is answered
            // as all granted with no dialog; on a device the person is asked and may deny.
            var results = new Android.Content.PM.Permission[aPermissions.Length];
            new Handler(Looper.MainLooper).Post(() => aActivity.OnRequestPermissionsResult(aRequestCode, aPermissions, results));
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Android.Content.Context aContext, string aPermission)
        {
            // Always Granted here; Android checks whether the app actually holds the permission.
            return Android.Content.PM.Permission.Granted;
        }
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context aContext, string aAuthority, Java.IO.File aFile)
        {
            // The URI is built from the file name alone; FileProvider resolves the file against
            // the paths declared for the authority and throws when the file lies outside them.
            return Android.Net.Uri.Parse("content://" + aAuthority + "/files/" + aFile.Name);
        }
    }
}

namespace Android.Support.Annotation
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Constructor)]
    public sealed class MainThreadAttribute : Attribute { }
}
