// Stand-in for Android (Mono.Android): activity results and the other apps the app asks for a picture.
//
// StartActivityForResult (activity or fragment) starts the activity the intent names; when that
// activity finishes, the host hands its SetResult (Canceled without one) to the starter's
// OnActivityResult before the starter resumes. Implicit intents are answered by the device's other
// apps on the host's main loop, with the image file a test or a run hands them:
//   Host.CameraImage  - MediaStore.ActionImageCapture: the camera writes this file to the intent's
//                       ExtraOutput and answers Ok without data (Canceled while it is null);
//   Host.PickerImage  - Intent.CreateChooser of ActionGetContent/ActionPick: the picker answers Ok
//                       with the file's Uri as Data (Canceled while it is null).
// Also here: Intent extras as a Bundle, Uri as a Parcelable, ContentResolver, View.Handler, the
// public Pictures folder (Host.DataDir/sdcard/...) and grid item clicks.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public partial class Activity
    {
        internal Activity resultTo;
        internal Fragment resultFragment;
        internal int requestCode;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;

        public void StartActivityForResult(Intent intent, int requestCode) { Host.StartForResult(this, null, intent, requestCode); }

        public void SetResult(Result resultCode) { SetResult(resultCode, null); }

        public void SetResult(Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        internal void DispatchResult(Fragment fragment, int requestCode, Result resultCode, Intent data)
        {
            if (fragment != null) { if (fragment.IsAdded) fragment.OnActivityResult(requestCode, resultCode, data); }
            else OnActivityResult(requestCode, resultCode, data);
        }
    }

    public partial class Fragment
    {
        public void StartActivityForResult(Intent intent, int requestCode) { Host.StartForResult(Activity, this, intent, requestCode); }
    }

    public static partial class Host
    {
        /// <summary>The photo the camera app takes next (a file path); null: the user cancels.</summary>
        public static string CameraImage;

        /// <summary>The picture the user picks next in a picker app (a file path); null: the user cancels.</summary>
        public static string PickerImage;

        internal static void StartForResult(Activity caller, Fragment fragment, Intent intent, int requestCode)
        {
            if (intent.ActivityType != null)
            {
                Post(() =>
                {
                    var started = Launch(intent);
                    started.resultTo = caller;
                    started.resultFragment = fragment;
                    started.requestCode = requestCode;
                });
                return;
            }
            Result code;
            var data = OtherApp(intent, out code);
            Post(() => caller.DispatchResult(fragment, requestCode, code, data));
        }

        /// <summary>The answer of the app that handles an implicit intent.</summary>
        static Intent OtherApp(Intent intent, out Result code)
        {
            code = Result.Canceled;
            if (intent.Action == Intent.ActionChooser)
                intent = (Intent)intent.GetParcelableExtra(Intent.ExtraIntent);
            if (intent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                if (CameraImage == null) return null;
                var output = (Android.Net.Uri)intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput);
                Directory.CreateDirectory(Path.GetDirectoryName(output.Path));
                File.Copy(CameraImage, output.Path, true);
                code = Result.Ok;
                return null;
            }
            if (intent.Action == Intent.ActionGetContent || intent.Action == Intent.ActionPick)
            {
                if (PickerImage == null) return null;
                code = Result.Ok;
                return new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(PickerImage)));
            }
            throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " }");
        }

        /// <summary>A finished activity started for a result hands it to its starter.</summary>
        static void DeliverResult(Activity finished)
        {
            var caller = finished.resultTo;
            if (caller == null || caller.IsFinishing) return;
            caller.DispatchResult(finished.resultFragment, finished.requestCode, finished.resultCode, finished.resultData);
        }
    }
}

namespace Android.OS
{
    public interface IParcelable { }

    public partial class Bundle
    {
        readonly Dictionary<string, object> map;

        public Bundle() : this(new Dictionary<string, object>()) { }

        internal Bundle(Dictionary<string, object> map) { this.map = map; }

        public float GetFloat(string key) { object v; return map.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
    }

    /// <summary>Runs posted work on the host's main loop once the views are laid out (as View.Post).</summary>
    public class Handler : Java.Lang.Object
    {
        readonly Android.Views.View view;

        internal Handler(Android.Views.View view) { this.view = view; }

        public bool Post(Java.Lang.IRunnable r) { return view.Post(r.Run); }
    }

    /// <summary>The device's shared storage: Host.DataDir/sdcard.</summary>
    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Path.Combine(Android.App.Host.DataDir, "sdcard", type));
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        Android.OS.Handler handler;

        public Android.OS.Handler Handler { get { return handler ?? (handler = new Android.OS.Handler(this)); } }
    }
}

namespace Android.Graphics
{
    public partial class Matrix
    {
        /// <summary>Degrees clockwise.</summary>
        public float Rotation { get; private set; }

        public bool PostRotate(float degrees)
        {
            Rotation = (Rotation + degrees) % 360;
            return true;
        }
    }
}

namespace Android.Net
{
    public partial class Uri : IParcelable { }
}

namespace Android.Content
{
    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public abstract partial class Context
    {
        public ContentResolver ContentResolver { get { return contentResolver; } }

        static readonly ContentResolver contentResolver = new ContentResolver();
    }

    /// <summary>Opens what a Uri names (the stand-in's Uris name files).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Android.Net.Uri uri) { return File.OpenRead(uri.Path); }
    }

    public partial class Intent : IParcelable
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        /// <summary>Null while no extra was put, as on Android.</summary>
        public Bundle Extras { get { return extras.Count == 0 ? null : new Bundle(extras); } }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetAction(string action) { Action = action; return this; }

        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable value) { extras[name] = value; return this; }

        public int GetIntExtra(string name, int defaultValue) { object v; return extras.TryGetValue(name, out v) && v is int ? (int)v : defaultValue; }
        public IParcelable GetParcelableExtra(string name) { object v; return extras.TryGetValue(name, out v) ? v as IParcelable : null; }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public partial class AdapterView
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(ViewGroup parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }

            public ViewGroup Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }
    }
}

namespace Android.Animation
{
    /// <summary>Present so that the namespace exists for the callers' using directives.</summary>
    public class ValueAnimator : Java.Lang.Object { }
}
