/*
 * Drives the drawing paper through made-up gestures and checks the shapes it adds as child views.
 * Each test builds a new 1000 x 800 paper with snapping off and grid paper. The tool, the colour
 * and the paper settings live in static DrawManager fields, so each test sets the ones it depends
 * on before drawing. Shapes are read back by child index in drawing order and checked for type,
 * colour and stored points. Host.Frame draws the final state so the drawing code also runs.
 */
using System;
using Android.Graphics;
using Nordator.Mobile.Components.Droid;
using Xunit;

namespace Droid.Tests
{
    public class PaperTests
    {
        /// <summary>
        /// Resets the two static settings that change how points are stored, so the result does not
        /// depend on which test ran before.
        /// </summary>
        static PaperLayout NewPaper()
        {
            DrawManager.SnapToGrid = false;
            DrawManager.PaperType = DrawManager.PaperTypes.GridPaper;
            return Host.Show(new PaperLayout(Host.Activity), 1000, 800);
        }

        [Fact]
        public void EachToolDrawsItsShapeInTheCurrentColour()
        {
            var paper = NewPaper();
            // Tools and the view types they are expected to create are matched by index.
            var tools = new[] { DrawManager.DrawingFunctions.Pfeil, DrawManager.DrawingFunctions.TextFeld, DrawManager.DrawingFunctions.Kasten, DrawManager.DrawingFunctions.Linie };
            var types = new[] { typeof(DrawArrowView), typeof(DrawTextFieldView), typeof(DrawRectangleView), typeof(DrawLineView) };
            for (int i = 0; i < tools.Length; i++)
            {
                DrawManager.CurrentFunction = tools[i];
                // Colours alternate blue, green, blue, green. The free line drawn after the loop,
                // with the colour left alone, is therefore expected in green.
                DrawManager.CurrentColor = i % 2 == 0 ? Color.Blue : Color.Green;
                // Each drag goes from (100, 100+100i) through (200, 120+100i) to (300, 150+100i).
                // Only the two ends are kept, so for i = 1 the shape holds (100, 200) and (300,
                // 250).
                Host.Drag(paper, 100, 100 + i * 100, 200, 120 + i * 100, 300, 150 + i * 100);
                // The i-th drag adds the i-th child, so child indexes follow drawing order.
                var shape = (BaseView)paper.GetChildAt(i);
                Assert.IsType(types[i], shape);
                Assert.Equal(DrawManager.CurrentColor, shape.LineColor);
                Assert.Equal(2, shape.Points.Count);
                Assert.Equal(new[] { 100f, 100 + i * 100, 300, 150 + i * 100 }, new[] { shape.Points[0].X, shape.Points[0].Y, shape.Points[1].X, shape.Points[1].Y });
            }

            DrawManager.CurrentFunction = DrawManager.DrawingFunctions.LinieFrei;
            Host.Drag(paper, 500, 500, 520, 510, 540, 530);
            // The fifth child, index 4, comes after the four shapes from the loop.
            var stroke = (DrawFreeLineView)paper.GetChildAt(4);
            // A free line keeps every event's point: the down, two moves, and the up that repeats
            // the last move make four.
            Assert.Equal(4, stroke.Points.Count);
            Assert.Equal(Color.Green, stroke.LineColor);
            Host.Frame(paper);
        }

        [Fact]
        public void SnapToGridRoundsToTheNearestLineAndPlottingPaperUsesAFifth()
        {
            var paper = NewPaper();
            DrawManager.CurrentFunction = DrawManager.DrawingFunctions.Linie;
            DrawManager.SnapToGrid = true;
            // On grid paper the lines are 50 apart. So 74 rounds to 50, 126 to 150, 176 to 200 and
            // 224 to 200.
            Host.Drag(paper, 74, 126, 176, 224);
            var line = (BaseView)paper.GetChildAt(0);
            Assert.Equal(new[] { 50f, 150, 200, 200 }, new[] { line.Points[0].X, line.Points[0].Y, line.Points[1].X, line.Points[1].Y });

            // Plotting paper snaps to a fifth of that, steps of 10. The same drag now lands on 70,
            // 130, 180 and 220.
            DrawManager.PaperType = DrawManager.PaperTypes.PlottingPaper;
            Host.Drag(paper, 74, 126, 176, 224);
            line = (BaseView)paper.GetChildAt(1);
            Assert.Equal(new[] { 70f, 130, 180, 220 }, new[] { line.Points[0].X, line.Points[0].Y, line.Points[1].X, line.Points[1].Y });
            // Turns the static setting back off for code that runs after this test. It is not
            // reached if an assertion above fails.
            DrawManager.SnapToGrid = false;
        }

        [Fact]
        public void WithoutAToolTheFingerPansAndPinchZoomsAboutTheFocus()
        {
            var paper = NewPaper();
            DrawManager.CurrentFunction = DrawManager.DrawingFunctions.Linie;
            // A line from (400, 400) to (600, 400), to watch while the view is moved.
            Host.Drag(paper, 400, 400, 600, 400);
            var line = (BaseView)paper.GetChildAt(0);

            DrawManager.CurrentFunction = DrawManager.DrawingFunctions.None;
            // With no tool, a drag pans every shape by the finger's travel. From (100, 100) to
            // (150, 140) moves the line by (50, 40), to (450, 440)–(650, 440).
            Host.Drag(paper, 100, 100, 120, 130, 150, 140);
            Assert.Equal(new[] { 450f, 440, 650, 440 }, new[] { line.Points[0].X, line.Points[0].Y, line.Points[1].X, line.Points[1].Y });

            // Fingers spread symmetrically about (550, 440): the line doubles about that point.
            Host.Pinch(paper, new PointF(500, 440), new PointF(450, 440), new PointF(600, 440), new PointF(650, 440));
            // The finger gap grows from 100 to 200, a factor of 2, about x = 550. So 450 maps to
            // 550 + (450 − 550)·2 = 350, and 650 maps to 750. The third argument is the number of
            // decimals compared.
            Assert.Equal(350f, line.Points[0].X, 3);
            Assert.Equal(750f, line.Points[1].X, 3);
            Assert.Equal(440f, line.Points[0].Y, 3);
        }

        [Fact]
        public void ADoubleTapLeavesADrawingOfOnePointWhereItIs()
        {
            var paper = NewPaper();
            DrawManager.CurrentFunction = DrawManager.DrawingFunctions.Linie;
            // A tap with the line tool adds a drawing whose first point is (300, 200).
            Host.Tap(paper, 300, 200);
            DrawManager.CurrentFunction = DrawManager.DrawingFunctions.None;
            // A double tap fits the drawing to the view: a single point has nothing to fit.
            Host.Tap(paper, 100, 700);
            // The second tap comes 100 ms after the first one's up, at the same place.
            Host.Tap(paper, 100, 700, 100);
            var dot = (BaseView)paper.GetChildAt(0);
            Assert.Equal(new[] { 300f, 200 }, new[] { dot.Points[0].X, dot.Points[0].Y });
        }

        [Fact]
        public void ToolbarsChooseTheToolAndTheColourThePaperDraws()
        {
            // Both toolbars and the paper read and write the static DrawManager state, so choices
            // on the bars reach the paper without any link between the views.
            var tools = Host.Show(new FunctionsToolBarLayout(Host.Activity), 1000, 100);
            var colours = Host.Show(new ColorsToolBarLayout(Host.Activity), 1000, 100);
            var paper = NewPaper();
            // The tap positions rely on every icon having the first one's width. icon * (k + 0.5)
            // hits the middle of icon k counted from zero: 2.5 is the third tool, and 3.5 is the
            // fourth colour.
            int icon = tools.GetChildAt(0).Width;

            Host.Tap(tools, icon * 2.5f, 50);
            Assert.Equal(DrawManager.DrawingFunctions.Kasten, DrawManager.CurrentFunction);
            Host.Tap(colours, icon * 3.5f, 50);
            Assert.Equal(Color.Yellow, DrawManager.CurrentColor);
            // The filters are checked after the toolbar is drawn. The chosen tool at index 2 is
            // orange, and the first icon stays black.
            Host.Frame(tools);
            Assert.Equal(Color.Orange, ((FunctionIconView)tools.GetChildAt(2)).Drawable.ColorFilter);
            Assert.Equal(Color.Black, ((FunctionIconView)tools.GetChildAt(0)).Drawable.ColorFilter);

            // The paper has no shapes yet, so the rectangle is child 0 and takes the chosen
            // yellow.
            Host.Drag(paper, 10, 10, 90, 90);
            Assert.IsType<DrawRectangleView>(paper.GetChildAt(0));
            Assert.Equal(Color.Yellow, ((BaseView)paper.GetChildAt(0)).LineColor);

            // Tapping the chosen tool again leaves drawing for panning.
            Host.Tap(tools, icon * 2.5f, 50);
            Assert.Equal(DrawManager.DrawingFunctions.None, DrawManager.CurrentFunction);
        }
    }
}
