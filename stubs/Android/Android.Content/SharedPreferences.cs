// Stand-in for Android.Content.ISharedPreferences and ISharedPreferencesEditor (Mono.Android) and
// Android.Preferences.PreferenceManager: values kept in memory for the run.
using System.Collections.Generic;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        string GetString(string aKey, string aDefault);
        int GetInt(string aKey, int aDefault);
        long GetLong(string aKey, long aDefault);
        bool GetBoolean(string aKey, bool aDefault);
        bool Contains(string aKey);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string aKey, string aValue);
        ISharedPreferencesEditor PutInt(string aKey, int aValue);
        ISharedPreferencesEditor PutLong(string aKey, long aValue);
        ISharedPreferencesEditor PutBoolean(string aKey, bool aValue);
        ISharedPreferencesEditor Remove(string aKey);
        ISharedPreferencesEditor Clear();
        void Apply();
        bool Commit();
    }

    /// <summary>A named preference file, kept for the run.</summary>
    public sealed class SharedPreferences : ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> sFiles = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        public static SharedPreferences Get(string aName)
        {
            lock (sFiles)
            {
                if (!sFiles.TryGetValue(aName, out var p)) sFiles[aName] = p = new SharedPreferences();
                return p;
            }
        }

        /// <summary>Forgets every preference file (a fresh install).</summary>
        public static void ClearAll() { lock (sFiles) sFiles.Clear(); }

        /// <summary>
        /// A stored value of another type gives the default here, for example GetInt on a key put
        /// with PutLong, whereas Android throws ClassCastException.
        /// </summary>
        T Get<T>(string aKey, T aDefault) { lock (mValues) return mValues.TryGetValue(aKey, out var v) && v is T t ? t : aDefault; }
        public string GetString(string aKey, string aDefault) { return Get(aKey, aDefault); }
        public int GetInt(string aKey, int aDefault) { return Get(aKey, aDefault); }
        public long GetLong(string aKey, long aDefault) { return Get(aKey, aDefault); }
        public bool GetBoolean(string aKey, bool aDefault) { return Get(aKey, aDefault); }
        public bool Contains(string aKey) { lock (mValues) return mValues.ContainsKey(aKey); }
        public ISharedPreferencesEditor Edit() { return new Editor(this); }

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences mOwner;
            readonly Dictionary<string, object> mChanges = new Dictionary<string, object>();
            bool mClear;
            public Editor(SharedPreferences aOwner) { mOwner = aOwner; }
            ISharedPreferencesEditor Put(string aKey, object aValue) { mChanges[aKey] = aValue; return this; }
            public ISharedPreferencesEditor PutString(string aKey, string aValue) { return Put(aKey, aValue); }
            public ISharedPreferencesEditor PutInt(string aKey, int aValue) { return Put(aKey, aValue); }
            public ISharedPreferencesEditor PutLong(string aKey, long aValue) { return Put(aKey, aValue); }
            public ISharedPreferencesEditor PutBoolean(string aKey, bool aValue) { return Put(aKey, aValue); }
            public ISharedPreferencesEditor Remove(string aKey) { return Put(aKey, null); }
            public ISharedPreferencesEditor Clear() { mClear = true; return this; }
            public void Apply() { Commit(); }
            public bool Commit()
            {
                lock (mOwner.mValues)
                {
                    if (mClear) mOwner.mValues.Clear();
                    foreach (var kv in mChanges)
                        if (kv.Value == null) mOwner.mValues.Remove(kv.Key); else mOwner.mValues[kv.Key] = kv.Value;
                }
                // Nothing is written to storage here, so every commit reports true, whereas
                // Android returns false when the write fails.
                return true;
            }
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context aContext)
        {
            return Android.Content.SharedPreferences.Get(aContext.PackageName + "_preferences");
        }
    }
}
