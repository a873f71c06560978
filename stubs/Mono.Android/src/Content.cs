// Stand-in for Android (Mono.Android): Android.Content, Android.Content.Res, Android.Preferences and
// Android.App (Application, dialogs; activities and their host are in App.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";
        public const string WindowService = "window";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";

        public abstract Android.Content.Res.Resources Resources { get; }

        public abstract Java.Lang.Object GetSystemService(string name);

        /// <summary>The app's files folder (Host.DataDir/files), made when first asked for.</summary>
        public Java.IO.File FilesDir
        {
            get
            {
                var dir = new Java.IO.File(Path.Combine(Android.App.Host.DataDir, "files"));
                dir.Mkdirs();
                return dir;
            }
        }

        /// <summary>The host starts the activity on its main loop, whichever thread asks.</summary>
        public virtual void StartActivity(Intent intent) { Android.App.Host.Post(() => Android.App.Host.Launch(intent)); }

        public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }

        /// <summary>The host binds the service the intent names (Services.cs).</summary>
        public bool BindService(Intent service, IServiceConnection conn, Bind flags) { return Android.App.ServiceHost.Bind(service, conn, flags); }

        public void UnbindService(IServiceConnection conn) { Android.App.ServiceHost.Unbind(conn); }

        /// <summary>The host starts the service the intent names (Services.cs).</summary>
        public ComponentName StartService(Intent service) { return Android.App.ServiceHost.Start(service); }

        public Android.Content.PM.PackageManager PackageManager { get { return packageManager; } }

        static readonly Android.Content.PM.PackageManager packageManager = new Android.Content.PM.PackageManager();

        /// <summary>The receiver gets the broadcasts whose action the filter has (Bluetooth.cs).</summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { BroadcastReceiver.Register(receiver, filter); return null; }

        public void UnregisterReceiver(BroadcastReceiver receiver) { BroadcastReceiver.Unregister(receiver); }

        /// <summary>The receivers registered for the intent's action get it on the main loop (Bluetooth.cs).</summary>
        public void SendBroadcast(Intent intent) { BroadcastReceiver.Send(this, intent); }
    }

    /// <summary>A context of the stand-in host: the services are made once per context.</summary>
    public class ContextWrapper : Context
    {
        readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        /// <summary>
        /// Every context here returns the one shared Resources.System, which also maps the app's
        /// ids; on Android, Resources.System holds only the system's resources, and each context
        /// has its app's own.
        /// </summary>
        public override Android.Content.Res.Resources Resources { get { return Android.Content.Res.Resources.System; } }

        public override Java.Lang.Object GetSystemService(string name)
        {
            Java.Lang.Object service;
            if (!services.TryGetValue(name, out service))
            {
                switch (name)
                {
                    case LayoutInflaterService: service = new LayoutInflater(this); break;
                    case InputMethodService: service = new InputMethodManager(); break;
                    case WindowService: service = new WindowManager(); break;
                    case ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
                    case NotificationService: service = new Android.App.NotificationManager(); break;
                    default: return null;
                }
                services[name] = service;
            }
            return service;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; private set; }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
    }

    /// <summary>
    /// The app's resources: ids are mapped to names through the registered designer classes
    /// (Designers, e.g. the app's Resource class), and files are read from Directory (the app's
    /// Resources folder, with layout/, raw/, drawable/ ...). The host sets both.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        public static string Directory = "Resources";

        public static readonly List<Type> Designers = new List<Type>();

        /// <summary>
        /// These metrics are fixed (density 2, 2560 by 1600 pixels, 320 dpi) whatever the screen
        /// is; on Android they come from the device's display.
        /// </summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 2f, ScaledDensity = 2f, WidthPixels = 2560, HeightPixels = 1600, DensityDpi = 320 };

        public Configuration Configuration { get; } = new Configuration();

        public Drawable GetDrawable(int id)
        {
            GetResourceEntryName(id);
            // The drawable carries only the id, and no image is loaded from the resource file,
            // unlike on Android. An unknown id still throws NotFoundException, as
            // GetResourceEntryName does.
            return new Drawable { ResourceId = id };
        }

        /// <summary>The name of the resource, e.g. "TextEditPopUp" for a layout id.</summary>
        public string GetResourceEntryName(int id)
        {
            foreach (var f in Fields(null))
                if (f.FieldType == typeof(int) && (int)f.GetValue(null) == id)
                    return f.Name;
            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public string GetResourceTypeName(int id)
        {
            foreach (var f in Fields(null))
                if (f.FieldType == typeof(int) && (int)f.GetValue(null) == id)
                    return f.DeclaringType.Name.ToLowerInvariant();
            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        /// <summary>The id of a named resource of a type ("id", "layout", ...); 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is ignored, and every registered designer class is searched; Android
            // looks the name up in the given package.
            var f = Fields(defType).FirstOrDefault(x => x.Name == name && x.FieldType == typeof(int));
            return f == null ? 0 : (int)f.GetValue(null);
        }

        IEnumerable<FieldInfo> Fields(string type)
        {
            foreach (var d in Designers)
                foreach (var nested in d.GetNestedTypes())
                    if (type == null || string.Equals(nested.Name, type, StringComparison.OrdinalIgnoreCase))
                        foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                            yield return f;
        }

        /// <summary>Opens the file of a raw resource (Directory/raw/name.*).</summary>
        public Stream OpenRawResource(int id) { return File.OpenRead(FindFile(id)); }

        /// <summary>The file of a resource: Directory/type/name.*</summary>
        internal string FindFile(int id)
        {
            var type = GetResourceTypeName(id);
            var name = GetResourceEntryName(id);
            var dir = Path.Combine(Directory, type);
            // Only the folder named after the type is searched, for example drawable and not
            // drawable-hdpi, and the first file found is taken; Android picks the best folder for
            // the device's configuration.
            var file = global::System.IO.Directory.Exists(dir) ? global::System.IO.Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
            if (file == null) throw new NotFoundException(type + "/" + name + " in " + Directory);
            return file;
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.App
{
    using Android.Content;

    public class Application : ContextWrapper
    {
        /// <summary>The application context of the stand-in host.</summary>
        public static Context Context { get; } = new Application();
    }

    /// <summary>Dialogs shown are recorded in Shown, newest last.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        public static readonly List<AlertDialog> Shown = new List<AlertDialog>();

        readonly Dictionary<int, Android.Widget.Button> buttons = new Dictionary<int, Android.Widget.Button>();

        AlertDialog(Context context) { Context = context; }

        public Context Context { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public bool IsShowing { get; private set; }

        /// <summary>
        /// Nothing is drawn: Show only sets IsShowing and records the dialog.
        /// </summary>
        public void Show() { IsShowing = true; Shown.Add(this); }

        public void Dismiss() { IsShowing = false; }

        /// <summary>The dialog's button (DialogButtonType as int); clicking it calls its handler and dismisses.</summary>
        public Android.Widget.Button GetButton(int whichButton)
        {
            Android.Widget.Button b;
            // The buttons exist as soon as the builder sets them, so this works before Show; on
            // Android the buttons are made when the dialog is shown, so before that this gives
            // null.
            return buttons.TryGetValue(whichButton, out b) ? b : null;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }

            public Builder SetMessage(string message) { dialog.Message = message; return this; }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton((int)DialogButtonType.Neutral, text, handler);
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton((int)DialogButtonType.Positive, text, handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton((int)DialogButtonType.Negative, text, handler);
            }

            Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                var b = new Android.Widget.Button(dialog.Context) { Text = text };
                b.Click += (s, e) =>
                {
                    if (handler != null) handler(dialog, new DialogClickEventArgs(which));
                    dialog.Dismiss();
                };
                dialog.buttons[which] = b;
                return this;
            }

            public AlertDialog Create() { return dialog; }
        }
    }
}

namespace Android.Content
{
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }
}

namespace Android.Content
{
    /// <summary>What to start (an activity type) and the extras it is given.</summary>
    public partial class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        /// <summary>
        /// The context is ignored and only the activity type is kept; Android takes the package
        /// name from it.
        /// </summary>
        public Intent(Context packageContext, Type type) { ActivityType = type; }

        public string Action { get; set; }

        /// <summary>The activity class the intent names (stand-in for its ComponentName).</summary>
        public Type ActivityType { get; private set; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, float value) { extras[name] = value; return this; }

        public bool HasExtra(string name) { return extras.ContainsKey(name); }

        public string GetStringExtra(string name) { object v; return extras.TryGetValue(name, out v) ? v as string : null; }
        public bool GetBooleanExtra(string name, bool defaultValue) { object v; return extras.TryGetValue(name, out v) && v is bool ? (bool)v : defaultValue; }
        public float GetFloatExtra(string name, float defaultValue) { object v; return extras.TryGetValue(name, out v) && v is float ? (float)v : defaultValue; }
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }
}

namespace Android.Preferences
{
    using System.Xml.Linq;
    using Android.Content;

    public static class PreferenceManager
    {
        /// <summary>The app's preferences, kept in Host.DataDir/shared_prefs/preferences.xml.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return SharedPreferences.Open(Path.Combine(Android.App.Host.DataDir, "shared_prefs", "preferences.xml"));
        }
    }

    /// <summary>
    /// One instance per file, as on Android: the values are read once and each Commit writes the
    /// file (Android's format: &lt;map&gt; with &lt;string name=".."&gt; and &lt;boolean name=".." value=".."/&gt;).
    /// </summary>
    class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly string file;

        SharedPreferences(string file)
        {
            this.file = file;
            if (!File.Exists(file)) return;
            foreach (var e in XDocument.Load(file).Root.Elements())
                values[(string)e.Attribute("name")] = e.Name.LocalName == "boolean" ? (object)((string)e.Attribute("value") == "true") : e.Value;
        }

        public static SharedPreferences Open(string file)
        {
            lock (open)
            {
                SharedPreferences p;
                if (!open.TryGetValue(file, out p)) open[file] = p = new SharedPreferences(file);
                return p;
            }
        }

        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }

        /// <summary>A value of another type throws, as Android's ClassCastException does.</summary>
        public string GetString(string key, string defValue) { object v; lock (values) return values.TryGetValue(key, out v) ? (string)v : defValue; }

        public bool GetBoolean(string key, bool defValue) { object v; lock (values) return values.TryGetValue(key, out v) ? (bool)v : defValue; }

        public ISharedPreferencesEditor Edit() { return new Editor(this); }

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }

            public bool Commit()
            {
                lock (prefs.values)
                {
                    // Putting null removes the key, as on Android.
                    foreach (var c in changes)
                        if (c.Value == null) prefs.values.Remove(c.Key); else prefs.values[c.Key] = c.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.file));
                    new XDocument(new XElement("map", prefs.values.Select(v => v.Value is bool
                        ? new XElement("boolean", new XAttribute("name", v.Key), new XAttribute("value", (bool)v.Value ? "true" : "false"))
                        : new XElement("string", new XAttribute("name", v.Key), v.Value)))).Save(prefs.file);
                }
                // This is always true: a failed write throws out of Commit here, whereas Android's
                // Commit returns false.
                return true;
            }
        }
    }
}
