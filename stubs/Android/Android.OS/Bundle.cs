// Stand-in for Android.OS.Bundle (Mono.Android): named values.
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle aOther) { if (aOther != null) PutAll(aOther); }

        internal void Put(string aKey, object aValue) { mValues[aKey] = aValue; }
        internal void PutAll(Bundle aOther) { foreach (var kv in aOther.mValues) mValues[kv.Key] = kv.Value; }

        T Get<T>(string aKey, T aDefault) { return mValues.TryGetValue(aKey, out var v) && v is T t ? t : aDefault; }

        public void PutString(string aKey, string aValue) { Put(aKey, aValue); }
        public void PutInt(string aKey, int aValue) { Put(aKey, aValue); }
        public void PutLong(string aKey, long aValue) { Put(aKey, aValue); }
        public void PutBoolean(string aKey, bool aValue) { Put(aKey, aValue); }
        /// <summary>
        /// Any stored value comes back as its ToString text here, whereas Android returns null for
        /// a value that is not a string.
        /// </summary>
        public string GetString(string aKey) { return mValues.TryGetValue(aKey, out var v) ? v?.ToString() : null; }
        public string GetString(string aKey, string aDefault) { return GetString(aKey) ?? aDefault; }
        public int GetInt(string aKey) { return GetInt(aKey, 0); }
        public int GetInt(string aKey, int aDefault) { return Get(aKey, aDefault); }
        public long GetLong(string aKey) { return GetLong(aKey, 0); }
        /// <summary>
        /// An int also counts here, whereas Android's getLong gives the default for it.
        /// </summary>
        public long GetLong(string aKey, long aDefault) { return mValues.TryGetValue(aKey, out var v) && (v is long || v is int) ? System.Convert.ToInt64(v) : aDefault; }
        public bool GetBoolean(string aKey) { return GetBoolean(aKey, false); }
        public bool GetBoolean(string aKey, bool aDefault) { return Get(aKey, aDefault); }
        public object Get(string aKey) { return mValues.TryGetValue(aKey, out var v) ? v : null; }
        public bool ContainsKey(string aKey) { return mValues.ContainsKey(aKey); }
        public void Remove(string aKey) { mValues.Remove(aKey); }
        public ICollection<string> KeySet() { return mValues.Keys.ToList(); }
        public bool IsEmpty { get { return mValues.Count == 0; } }
        public int Size() { return mValues.Count; }

        public override string ToString() { return "Bundle[{" + string.Join(", ", mValues.Select(kv => kv.Key + "=" + kv.Value)) + "}]"; }
    }
}
