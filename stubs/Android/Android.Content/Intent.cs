// Stand-in for Android.Content.Intent and ActivityFlags (Mono.Android): the activity class (or
// action), data, type, flags, categories and extras of a request.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        None = 0,
        GrantReadUriPermission = 0x1,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        ClearWhenTaskReset = 0x80000,
        NewDocument = 0x80000,
        ExcludeFromRecents = 0x800000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Android.OS.Bundle mExtras;

        /// <summary>The class the intent names (the stand-in's form of its component).</summary>
        public System.Type ComponentType { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public readonly List<string> Categories = new List<string>();

        public Intent() { }
        public Intent(string aAction) { Action = aAction; }
        public Intent(string aAction, Android.Net.Uri aData) { Action = aAction; Data = aData; }
        /// <summary>
        /// The context is ignored here and only the class is kept, whereas Android builds the
        /// component from the context's package and the class.
        /// </summary>
        public Intent(Context aContext, System.Type aType) { ComponentType = aType; }
        public Intent(Intent aOther)
        {
            ComponentType = aOther.ComponentType; Action = aOther.Action; Data = aOther.Data; Type = aOther.Type;
            Flags = aOther.Flags; Categories.AddRange(aOther.Categories);
            if (aOther.mExtras != null) mExtras = new Android.OS.Bundle(aOther.mExtras);
        }

        /// <summary>The extras, or null when there are none (the live bundle, not a copy).</summary>
        public Android.OS.Bundle Extras { get { return mExtras; } }

        Android.OS.Bundle E { get { return mExtras ?? (mExtras = new Android.OS.Bundle()); } }

        public Intent PutExtra(string aName, string aValue) { E.Put(aName, aValue); return this; }
        public Intent PutExtra(string aName, int aValue) { E.Put(aName, aValue); return this; }
        public Intent PutExtra(string aName, long aValue) { E.Put(aName, aValue); return this; }
        public Intent PutExtra(string aName, bool aValue) { E.Put(aName, aValue); return this; }
        public Intent PutExtra(string aName, double aValue) { E.Put(aName, aValue); return this; }
        public Intent PutExtra(string aName, Java.Lang.Object aValue) { E.Put(aName, aValue); return this; }
        public Intent PutExtras(Android.OS.Bundle aExtras) { E.PutAll(aExtras); return this; }

        public string GetStringExtra(string aName) { return mExtras == null ? null : mExtras.GetString(aName); }
        public int GetIntExtra(string aName, int aDefault) { return mExtras == null ? aDefault : mExtras.GetInt(aName, aDefault); }
        public long GetLongExtra(string aName, long aDefault) { return mExtras == null ? aDefault : mExtras.GetLong(aName, aDefault); }
        public bool GetBooleanExtra(string aName, bool aDefault) { return mExtras == null ? aDefault : mExtras.GetBoolean(aName, aDefault); }
        public bool HasExtra(string aName) { return mExtras != null && mExtras.ContainsKey(aName); }
        public void RemoveExtra(string aName) { if (mExtras != null) mExtras.Remove(aName); }

        public Intent AddFlags(ActivityFlags aFlags) { Flags |= aFlags; return this; }
        public Intent SetFlags(ActivityFlags aFlags) { Flags = aFlags; return this; }
        public Intent SetAction(string aAction) { Action = aAction; return this; }
        public Intent SetType(string aType) { Type = aType; return this; }
        public Intent SetData(Android.Net.Uri aData) { Data = aData; return this; }
        public Intent SetDataAndType(Android.Net.Uri aData, string aType) { Data = aData; Type = aType; return this; }
        public Intent AddCategory(string aCategory) { Categories.Add(aCategory); return this; }
        public Intent SetClass(Context aContext, System.Type aType) { ComponentType = aType; return this; }

        public static Intent CreateChooser(Intent aTarget, string aTitle)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, aTarget).PutExtra(ExtraTitle, aTitle);
        }

        /// <summary>Same action, data, type, class and categories (extras not compared), as Android's filterEquals.</summary>
        public bool FilterEquals(Intent aOther)
        {
            // Categories are compared as one comma-joined string in the order they were added, so
            // the same categories added in another order differ here, while Android compares them
            // as a set.
            return aOther != null && aOther.ComponentType == ComponentType && aOther.Action == Action && aOther.Type == Type
                && Equals(aOther.Data?.ToString(), Data?.ToString()) && string.Join(",", aOther.Categories) == string.Join(",", Categories);
        }

        public override string ToString()
        {
            // Android's text also shows categories, type and flags, and gives only "(has extras)"
            // rather than the contents of the extras.
            return "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Data != null ? "dat=" + Data + " " : "")
                + (ComponentType != null ? "cmp=" + ComponentType.Name + " " : "") + (mExtras != null ? "extras=" + mExtras + " " : "") + "}";
        }
    }
}
