/*
 * Drives the sketch paper activity with synthetic menu picks and touch events, then checks what
 * the paper draws and which shape views appear. Each test instance starts a fresh activity through
 * Host and looks up the paper view and the layout that holds the drawn shapes. Menu, Touch, Drag
 * and ChooseTool feed input through the window's decor view and stamp each event from one static
 * clock. PaperLines counts draw calls on an offscreen canvas, and Points flattens a shape's points
 * so they can be compared. The chosen tool and paper type are read from static DrawManager
 * properties, and the assembly attribute runs the tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.Droid;
using Xunit;
using Resource = Nordator.Mobile.SmartMeasure.Droid.Resource;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Paper.Tests
{
    /// <summary>
    /// The sketch paper screen: nothing in the app starts PaperActivity, so each test starts it as
    /// the launcher would, then uses its menu, its toolbars and the paper with a finger.
    /// </summary>
    public class PaperActivityTests
    {
        /// <summary>
        /// Item values that Menu passes to SelectMenuItem.
        /// </summary>
        const int GridPaper = 0, LinearPaper = 1, PlottingPaper = 2, WhitePaper = 3, SwapMargin = 5, SnapToGrid = 6, Clear = 7, Undo = 8;
        /// <summary>
        /// Static, so event times keep rising across the per-test instances: each gesture moves it
        /// on by 1000 and each event by 100.
        /// </summary>
        static long clock = 1000;
        readonly PaperActivity activity;
        readonly PaperView paper;
        readonly PaperLayout shapes;

        static PaperActivityTests()
        {
            // Done once in the static constructor, before any instance starts the activity and
            // inflates resources.
            Android.Content.Res.Resources.Designers.Add(typeof(Resource));
            Android.Content.Res.Resources.Directory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        }

        public PaperActivityTests()
        {
            activity = Host.Start<PaperActivity>();
            paper = activity.FindViewById<PaperView>(Resource.Id.paper);
            shapes = activity.FindViewById<PaperLayout>(Resource.Id.mainLayout);
        }

        void Menu(int item) { Assert.True(activity.SelectMenuItem(item)); }

        void Touch(MotionEventActions action, long down, float x, float y)
        {
            // Every event of a gesture shares the down time while its event time advances, so the
            // sequence reads as one continuous touch.
            activity.Window.DecorView.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 100, action, x, y, MetaState.None));
        }

        /// <summary>One finger: down at the first point, moves through the others, up at the last.</summary>
        void Drag(params float[] xy)
        {
            // Coordinates come in x, y pairs and need at least one pair. Drag(400, 400, 600, 450)
            // sends Down at (400, 400) and Up at (600, 450) with no Move, and a single pair gives
            // Down and Up at the same point.
            long down = clock += 1000;
            Touch(MotionEventActions.Down, down, xy[0], xy[1]);
            for (int i = 2; i < xy.Length; i += 2) Touch(MotionEventActions.Move, down, xy[i], xy[i + 1]);
            Touch(MotionEventActions.Up, down, xy[xy.Length - 2], xy[xy.Length - 1]);
        }

        /// <summary>Taps the tool's icon (toolbar row 0) until it is the one chosen, as a user watching the highlight does.</summary>
        void ChooseTool(int icon, DrawManager.DrawingFunctions tool)
        {
            // The icon is the child index inside the toolbar's first row.
            var view = ((ViewGroup)((ViewGroup)activity.FindViewById(Resource.Id.toolbarLayout)).GetChildAt(0)).GetChildAt(icon);
            var at = new int[2];
            view.GetLocationOnScreen(at);
            // Taps at most twice and stops once the static current function matches; the assertion
            // below fails if it still differs.
            for (int i = 0; i < 2 && DrawManager.CurrentFunction != tool; i++)
            {
                long down = clock += 1000;
                // Centre of the icon in screen coordinates.
                Touch(MotionEventActions.Down, down, at[0] + view.Width / 2, at[1] + view.Height / 2);
                Touch(MotionEventActions.Up, down, at[0] + view.Width / 2, at[1] + view.Height / 2);
            }
            Assert.Equal(tool, DrawManager.CurrentFunction);
        }

        int PaperLines()
        {
            // The DrawCount returned below is what the tests compare as the number of paper lines.
            var canvas = new Canvas(Bitmap.CreateBitmap(paper.Width, paper.Height, Bitmap.Config.Argb8888));
            paper.Draw(canvas);
            return canvas.DrawCount;
        }

        float[] Points(int shape)
        {
            // A shape with points (400, 600) and (600, 650) yields {400, 600, 600, 650}.
            return ((BaseView)shapes.GetChildAt(shape)).Points.SelectMany(p => new[] { p.X, p.Y }).ToArray();
        }

        [Fact]
        public void EachPaperTypeRedrawsThePaperWithItsLines()
        {
            // 2560 x 1600 with grid 50: 32 rows and 52 columns, plotting adds fine lines every 10;
            // every paper keeps its margin line.
            var lines = new[] { GridPaper, LinearPaper, PlottingPaper, WhitePaper }.Select(item =>
            {
                Menu(item);
                Assert.True(paper.IsDirty);
                return PaperLines();
            });
            // Select is lazy, so the menu picks and IsDirty checks run here, in order, when
            // ToArray enumerates it.
            Assert.Equal(new[] { 85, 33, 501, 1 }, lines.ToArray());
            Assert.Equal(DrawManager.PaperTypes.WhitePaper, DrawManager.PaperType);
        }

        [Fact]
        public void EachToolDrawsItsShape()
        {
            // The order matches the toolbar icon index that ChooseTool uses.
            var tools = new[] { DrawManager.DrawingFunctions.Pfeil, DrawManager.DrawingFunctions.TextFeld, DrawManager.DrawingFunctions.Kasten, DrawManager.DrawingFunctions.Linie, DrawManager.DrawingFunctions.LinieFrei };
            for (int i = 0; i < tools.Length; i++)
            {
                ChooseTool(i, tools[i]);
                // Each drag sits 100 lower than the one before. For i = 2 it runs from (400, 600)
                // to (600, 650), which are the points checked on the third shape.
                Drag(400, 400 + i * 100, 600, 450 + i * 100);
            }

            Assert.Equal(new[] { typeof(DrawArrowView), typeof(DrawTextFieldView), typeof(DrawRectangleView), typeof(DrawLineView), typeof(DrawFreeLineView) },
                Enumerable.Range(0, shapes.ChildCount).Select(i => shapes.GetChildAt(i).GetType()));
            Assert.Equal(new[] { 400f, 600, 600, 650 }, Points(2));
        }

        [Fact]
        public void SwapMarginTakesTheMarginLineAwayAndBack()
        {
            Menu(WhitePaper);
            Assert.Equal(1, PaperLines());
            Menu(SwapMargin);
            Assert.True(paper.IsDirty);
            // White paper draws only its margin line, so with the margin swapped away nothing is
            // drawn.
            Assert.Equal(0, PaperLines());
            Menu(SwapMargin);
            Assert.Equal(1, PaperLines());
        }

        [Fact]
        public void SnapToGridPutsTheShapeOnTheNearestGridLines()
        {
            Menu(GridPaper);
            ChooseTool(3, DrawManager.DrawingFunctions.Linie);
            Menu(SnapToGrid);
            // With snapping on, each coordinate goes to the nearest multiple of 50 on this grid:
            // 374 to 350, 426 to 450, 476 to 500 and 524 to 500. The second drag, made after
            // snapping is toggled off, keeps the raw values.
            Drag(374, 426, 476, 524);
            Menu(SnapToGrid);
            Drag(374, 426, 476, 524);

            Assert.Equal(new[] { 350f, 450, 500, 500 }, Points(0));
            Assert.Equal(new[] { 374f, 426, 476, 524 }, Points(1));
        }

        [Fact]
        public void UndoTakesAwayTheLastShape()
        {
            ChooseTool(2, DrawManager.DrawingFunctions.Kasten);
            Drag(400, 400, 500, 500);
            Drag(600, 400, 700, 500);
            // Undo removes the second rectangle, so only the first one's points remain.
            Menu(Undo);

            Assert.Equal(1, shapes.ChildCount);
            Assert.Equal(new[] { 400f, 400, 500, 500 }, Points(0));
        }

        [Fact]
        public void ClearTakesAwayEveryShape()
        {
            ChooseTool(0, DrawManager.DrawingFunctions.Pfeil);
            Drag(400, 400, 500, 500);
            Drag(600, 400, 700, 500);
            Menu(Clear);

            // Clear removes both arrows, not only the last one.
            Assert.Equal(0, shapes.ChildCount);
        }
    }
}
