/*
 * Sets up one shared test host, on first use, and gives helpers that lay out a view and feed it
 * made-up touch sequences. The static constructor creates a temp folder and registers a file
 * system rooted there. It opens the database inside that folder, points resource lookup at the
 * library's designer and resource folder, and stores the display metrics of a new activity. It
 * also installs a fixed translation source. Calling the empty Open, like touching any member, runs
 * that constructor. Drag, Tap and Pinch all move one shared clock forward, so the times of each
 * gesture follow the previous gesture's times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using Android.App;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;
using Nordator.Framework.Translation;
using Nordator.Mobile.Components.Database;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.Data;
using SQLite.Net.Platform.XamarinAndroid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Droid.Tests
{
    /// <summary>
    /// The test's host, set up once as the app's start does: an activity, the library's resources,
    /// the display metrics, a file system and a translation.
    /// </summary>
    static class Host
    {
        /// <summary>
        /// A new GUID for each run keeps this folder, and the database file in it, apart from
        /// earlier runs.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "smartmeasure-droid-" + Guid.NewGuid().ToString("N"));
        public static readonly Activity Activity = new Activity();
        /// <summary>
        /// Shared gesture clock in milliseconds. Each gesture moves it forward before its down
        /// event and again for each later event, so event times keep rising across gestures.
        /// </summary>
        static long clock = 1000;

        class Source : ILanguageSource
        {
            public string CurrentLanguageId { get { return "en_GB"; } }
            public string CurrentLanguageCode { get { return "en"; } }
            /// <summary>
            /// One key maps to a fixed English text with a #1 placeholder. Every other key comes
            /// back unchanged, so translated texts in these tests equal their keys.
            /// </summary>
            public string GetTranslationForKey(string key) { return key == "500.597" ? "Exceeded by #1%" : key; }
        }

        static Host()
        {
            // The folder must exist before the file system and the database file are placed in it.
            Directory.CreateDirectory(Folder);
            DependencyFactory.Instance.Register<IFileSystem>(new LocalFileSystem(Folder));
            // The database file name comes from PathProvider, and the file lands in this run's own
            // folder, so no file from an earlier run is reused.
            DatabaseConnection.Init(new SQLitePlatformAndroid(), Path.Combine(Folder, PathProvider.GetDatabaseFileName()));
            Android.Content.Res.Resources.Designers.Add(typeof(Nordator.Mobile.Components.Droid.Resource));
            Android.Content.Res.Resources.Directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            var metrics = new DisplayMetrics();
            // The metrics are read from the activity's default display and kept in
            // DeviceInfoProvider.dispMetr for code that sizes itself from the device.
            Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            DeviceInfoProvider.dispMetr = metrics;
            GlobalTranslation.GetInstance(new Source());
        }

        /// <summary>
        /// Has no body. A call only makes sure the static constructor has run before a test relies
        /// on the host.
        /// </summary>
        public static void Open() { }

        /// <summary>A root view of the given size, laid out.</summary>
        public static T Show<T>(T view, int width, int height) where T : View
        {
            // Layout with no measure pass sets the bounds directly to (0, 0)–(width, height). This
            // gives Width and Height their values for hit tests and for Frame's bitmap size.
            view.Layout(0, 0, width, height);
            return view;
        }

        /// <summary>One finger: down at the first point, moves through the others, up at the last.</summary>
        public static void Drag(View root, params float[] xy)
        {
            // The down time is both the gesture's start and the first event's time. For Drag(v,
            // 10, 10, 20, 20) with the clock at 1000, the down comes at 2000, a move at 2100 and
            // the up at 2200.
            long down = clock += 1000;
            root.DispatchTouchEvent(MotionEvent.Obtain(down, clock, MotionEventActions.Down, xy[0], xy[1], MetaState.None));
            // Each pair from the second point on becomes a move, the last pair included, and the
            // up then repeats that last point. xy must hold an even number of values, at least
            // two.
            for (int i = 2; i < xy.Length; i += 2)
                root.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 100, MotionEventActions.Move, xy[i], xy[i + 1], MetaState.None));
            root.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 100, MotionEventActions.Up, xy[xy.Length - 2], xy[xy.Length - 1], MetaState.None));
        }

        /// <summary>
        /// after sets the gap since the clock's last value. A short gap, as in Tap(v, x, y, 100),
        /// puts this down 100 ms after the previous tap's up, as a double tap needs. The up follows
        /// 50 ms after the down.
        /// </summary>
        public static void Tap(View root, float x, float y, long after = 1000)
        {
            long down = clock += after;
            root.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, x, y, MetaState.None));
            root.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 50, MotionEventActions.Up, x, y, MetaState.None));
        }

        /// <summary>Two fingers, each from its start to its end point in steps.</summary>
        public static void Pinch(View root, PointF a0, PointF a1, PointF b0, PointF b1, int steps = 4)
        {
            long down = clock += 1000;
            // The first finger goes down at a0, and the second joins at b0 10 ms later.
            root.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, a0));
            root.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 10, MotionEventActions.Pointer2Down, a0, b0));
            for (int i = 1; i <= steps; i++)
            {
                // t runs from 1/steps up to exactly 1, so the last move puts the fingers on a1 and
                // b1. With steps 4 they pass 25, 50, 75 and 100 percent of the way.
                float t = (float)i / steps;
                root.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 50, MotionEventActions.Move,
                    new PointF(a0.X + (a1.X - a0.X) * t, a0.Y + (a1.Y - a0.Y) * t), new PointF(b0.X + (b1.X - b0.X) * t, b0.Y + (b1.Y - b0.Y) * t)));
            }
            // The second finger lifts before the first, each at its end point.
            root.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 10, MotionEventActions.Pointer2Up, a1, b1));
            root.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 10, MotionEventActions.Up, a1));
        }

        /// <summary>Draws the view as a frame would (all its children on their own canvases).</summary>
        public static void Frame(View view) { view.Draw(new Canvas(Bitmap.CreateBitmap(Math.Max(view.Width, 1), Math.Max(view.Height, 1), Bitmap.Config.Argb8888))); }
    }
}
