// Stand-in for Android.Content.Intent: an action, data, type, categories, flags and extras,
// optionally naming the activity class that takes it.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

        private readonly List<string> _categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        public ComponentName Component { get; set; }

        public ClipData ClipData { get; set; }

        /// <summary>Null while the intent carries no extras, as on Android.</summary>
        public Bundle Extras { get; private set; }

        public ICollection<string> Categories => _categories.Count == 0 ? null : new List<string>(_categories);

        public Intent SetAction(string action) { Action = action; return this; }

        /// <summary>Setting the data clears the type, as on Android.</summary>
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }

        /// <summary>Setting the type clears the data, as on Android.</summary>
        public Intent SetType(string type) { Type = type; Data = null; return this; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent AddCategory(string category)
        {
            if (!_categories.Contains(category)) _categories.Add(category);
            return this;
        }

        private Intent Put(string name, object value)
        {
            if (Extras == null) Extras = new Bundle();
            Extras.PutObject(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent PutExtras(Bundle extras)
        {
            foreach (var key in extras.KeySet()) Put(key, extras.GetObject(key));
            return this;
        }

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) => Put(name, new List<IParcelable>(value));

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public IParcelable GetParcelableExtra(string name) => Extras?.GetParcelable(name);

        /// <summary>Wraps the target in an ACTION_CHOOSER intent with the title.</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            if (title != null) chooser.PutExtra(ExtraTitle, title);
            // The chooser hands on the target's URI grants.
            chooser.Flags = target.Flags & (ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
            // The target's ClipData is not carried over here, whereas Android copies it, or builds
            // one from the target's data, along with the grant flags.
            return chooser;
        }

        /// <summary>
        /// Every field is printed even when empty, and cmp shows only the class name, whereas
        /// Android's Intent.ToString leaves out absent fields and prints cmp as package/class.
        /// </summary>
        public override string ToString()
            => $"Intent {{ act={Action} dat={Data} typ={Type} flg=0x{(int)Flags:x} cmp={Component?.ClassName} }}";
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
    }

    /// <summary>Names an application component (here: the activity's class).</summary>
    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type)
        {
            PackageName = context?.PackageName;
            Type = type;
        }

        public string PackageName { get; }

        public string ClassName => Type.FullName;

        internal Type Type { get; }
    }

    /// <summary>A list of URIs handed over with an intent (a multiple selection).</summary>
    public class ClipData : Java.Lang.Object
    {
        private readonly List<Item> _items = new List<Item>();

        public ClipData(string label, string[] mimeTypes, Item item)
        {
            Label = label;
            MimeTypes = mimeTypes;
            _items.Add(item);
        }

        public string Label { get; }

        public string[] MimeTypes { get; }

        public int ItemCount => _items.Count;

        public Item GetItemAt(int index) => _items[index];

        public void AddItem(Item item) => _items.Add(item);

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }
}
