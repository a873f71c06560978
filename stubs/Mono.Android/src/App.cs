// Stand-in for Android (Mono.Android): activities (Android.App.Activity, [Activity]) and the host
// that plays the Android system's part for one app (Android.App.Host).
//
// How a program or a test uses the host:
//   Resources.Designers.Add(typeof(Resource));   // the app's Resource class (ids by name)
//   Resources.Directory = ".../Resources";       // the app's layout/, raw/, drawable/ ...
//   Host.DataDir = "...";                        // the app's data: files/ and shared_prefs/
//   Host.Start<MainActivity>();                  // as the launcher: OnCreate, OnStart, OnResume
//   Host.Current                                 // the activity in front (top of the back stack)
//   Host.RunPending();                           // runs the UI work queued so far (StartActivity,
//                                                // Finish, RunOnUiThread from other threads)
//   Host.RunUntil(() => Host.Current is X);      // runs UI work as it comes until the condition
//                                                // holds (e.g. work started with Task.Run)
//   Host.Current.Window.DecorView                // the screen's views (FindViewById, PerformClick)
//   Host.Stop();                                 // the user leaves: every activity is finished
// The thread that calls Start is the host's main (UI) thread. Views are laid out to the screen
// size (Resources.System.DisplayMetrics) whenever the host has run UI work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Theme { get; set; }
    }

    public partial class Activity : ContextWrapper
    {
        enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

        State state;
        Window window;

        public Activity()
        {
            var a = GetType().GetCustomAttribute<ActivityAttribute>(false);
            if (a != null) Title = a.Label;
        }

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public bool IsFinishing { get; private set; }
        public Window Window { get { return window ?? (window = new Window(this)); } }
        public LayoutInflater LayoutInflater { get { return LayoutInflater.From(this); } }
        public IWindowManager WindowManager { get { return (IWindowManager)GetSystemService(WindowService); } }

        internal bool NoHistory
        {
            get { var a = GetType().GetCustomAttribute<ActivityAttribute>(false); return a != null && a.NoHistory; }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        public void SetContentView(int layoutResID)
        {
            Window.DecorView.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.DecorView, true);
        }

        public void SetContentView(View view)
        {
            Window.DecorView.RemoveAllViews();
            Window.DecorView.AddView(view);
        }

        public View FindViewById(int id) { return Window.DecorView.FindViewById(id); }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        /// <summary>The host closes the activity on its main loop (OnPause, OnStop, OnDestroy).</summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Host.Post(() => Host.Destroy(this));
        }

        /// <summary>The user presses Back: the activity is finished.</summary>
        public virtual void OnBackPressed() { Finish(); }

        /// <summary>Runs at once on the host's main thread, otherwise queued to it.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Host.IsMainThread) action(); else Host.Post(action);
        }

        /// <summary>An activity finished in OnCreate is not started, as on Android.</summary>
        internal void PerformCreate()
        {
            OnCreate(null);
            state = State.Created;
            MoveFragments(Fragment.ActivityCreated);
            if (!IsFinishing) PerformResume();
        }

        internal void PerformResume()
        {
            if (state == State.Created || state == State.Stopped) { OnStart(); state = State.Started; MoveFragments(Fragment.Started); }
            if (state == State.Started || state == State.Paused) { OnResume(); state = State.Resumed; MoveFragments(Fragment.Resumed); }
        }

        internal void PerformPause()
        {
            if (state == State.Resumed) { MoveFragments(Fragment.Started); OnPause(); state = State.Paused; }
        }

        internal void PerformStop()
        {
            PerformPause();
            if (state == State.Started || state == State.Paused) { MoveFragments(Fragment.ActivityCreated); OnStop(); state = State.Stopped; }
        }

        internal void PerformDestroy()
        {
            PerformStop();
            if (state != State.Destroyed) { MoveFragments(0); OnDestroy(); state = State.Destroyed; }
        }
    }

    /// <summary>The Android system's part for one app: the back stack of activities and the main loop.</summary>
    public static partial class Host
    {
        static readonly List<Activity> stack = new List<Activity>();
        static readonly Queue<Action> queue = new Queue<Action>();
        static Thread mainThread;

        /// <summary>The app's data folder (files/ and shared_prefs/ below it).</summary>
        public static string DataDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "android-stand-in");

        public static Activity Current { get { lock (stack) return stack.Count == 0 ? null : stack[stack.Count - 1]; } }

        /// <summary>The back stack, oldest first.</summary>
        public static Activity[] Activities { get { lock (stack) return stack.ToArray(); } }

        /// <summary>Without a started host (views used alone) every thread counts as the main thread.</summary>
        public static bool IsMainThread { get { return mainThread == null || mainThread == Thread.CurrentThread; } }

        /// <summary>Starts the activity as the launcher does and runs the UI work that follows; returns the new activity.</summary>
        public static T Start<T>() where T : Activity
        {
            mainThread = Thread.CurrentThread;
            Android.Runtime.ResourceIdManager.UpdateIdValues();
            T started = null;
            Post(() => started = (T)Launch(new Intent(Application.Context, typeof(T))));
            RunPending();
            return started;
        }

        internal static bool IsStarted { get { return mainThread != null; } }

        /// <summary>Lays out the views of the activity in front to the screen's size.</summary>
        internal static void LayOut()
        {
            var current = Current;
            if (current == null) return;
            var m = Android.Content.Res.Resources.System.DisplayMetrics;
            current.Window.DecorView.Layout(0, 0, m.WidthPixels, m.HeightPixels);
        }

        /// <summary>Runs the UI work queued so far, and what that work queues.</summary>
        public static void RunPending()
        {
            Action a;
            while ((a = Next(0)) != null) a();
            var current = Current;
            if (current != null)
            {
                var m = Android.Content.Res.Resources.System.DisplayMetrics;
                current.Window.DecorView.Layout(0, 0, m.WidthPixels, m.HeightPixels);
            }
        }

        /// <summary>Runs UI work as it is queued (also from other threads) until the condition holds.</summary>
        public static void RunUntil(Func<bool> condition, int timeoutMilliseconds = 60000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            RunPending();
            while (!condition())
            {
                var left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0) throw new TimeoutException("The host's condition did not hold within " + timeoutMilliseconds + " ms.");
                var a = Next(left);
                if (a != null) { a(); RunPending(); }
            }
        }

        /// <summary>The user leaves the app: every activity is finished.</summary>
        public static void Stop()
        {
            foreach (var a in Activities.Reverse()) a.Finish();
            RunPending();
        }

        internal static void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(queue);
            }
        }

        static Action Next(int waitMilliseconds)
        {
            lock (queue)
            {
                if (queue.Count == 0 && waitMilliseconds > 0) Monitor.Wait(queue, waitMilliseconds);
                return queue.Count > 0 ? queue.Dequeue() : null;
            }
        }

        /// <summary>The new activity comes on top; the one below is stopped, and finished if it has NoHistory.</summary>
        internal static Activity Launch(Intent intent)
        {
            var previous = Current;
            var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
            activity.Intent = intent;
            if (previous != null) previous.PerformPause();
            lock (stack) stack.Add(activity);
            activity.PerformCreate();
            if (previous != null && !previous.IsFinishing)
            {
                previous.PerformStop();
                if (previous.NoHistory) previous.Finish();
            }
            return activity;
        }

        internal static void Destroy(Activity activity)
        {
            bool wasCurrent = Current == activity;
            activity.PerformDestroy();
            lock (stack) stack.Remove(activity);
            DeliverResult(activity);
            if (wasCurrent && Current != null) Current.PerformResume();
        }
    }
}

namespace Android.Views
{
    /// <summary>An activity's window: DecorView holds the content view.</summary>
    public partial class Window : Java.Lang.Object
    {
        internal Window(Context context) { DecorView = new Android.Widget.FrameLayout(context); }

        public Android.Widget.FrameLayout DecorView { get; private set; }
    }
}

namespace Android.OS
{
    public partial class Bundle : Java.Lang.Object { }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static readonly HashSet<Type> updated = new HashSet<Type>();

        /// <summary>
        /// Calls UpdateIdValues of each registered designer once: the app's designer gives the
        /// libraries' Resource classes the app's ids.
        /// </summary>
        public static void UpdateIdValues()
        {
            foreach (var designer in Android.Content.Res.Resources.Designers.ToArray())
            {
                lock (updated)
                    if (!updated.Add(designer)) continue;
                var m = designer.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static);
                if (m != null) m.Invoke(null, null);
            }
        }
    }
}
