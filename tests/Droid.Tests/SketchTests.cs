/*
 * Takes one sketch through drawing, selecting, moving, labelling, saving to an XML file and
 * loading it back. SketchManager keeps the sketch, the chosen tool and the current object in
 * static fields that the layouts read. Init and then LoadSketch run before each layout is created.
 * Each drawing adds to SketchManager.objects in order, and the test reads the objects by index. Xy
 * flattens an object's coordinates so one assertion can compare them.
 */
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.Widget;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Xunit;
using Path = System.IO.Path;
using PointF = Android.Graphics.PointF;

namespace Droid.Tests
{
    public class SketchTests
    {
        /// <summary>
        /// Flattens coords to x0, y0, x1, y1 and so on, in their order.
        /// </summary>
        static float[] Xy(SketchView o) { return o.coords.SelectMany(p => new[] { p.X, p.Y }).ToArray(); }

        [Fact]
        public void ObjectsAreDrawnSelectedMovedLabelledSavedAndLoaded()
        {
            var file = Path.Combine(Host.Folder, "sketch.xml");
            SketchManager.Init();
            // The file does not exist yet on this first load. The same path is saved to and loaded
            // from below.
            SketchManager.LoadSketch(Host.Activity, file);
            var layout = Host.Show(new SketchLayout(Host.Activity), 1000, 800);

            // No tool was set before this drag, and it draws the arrow read as objects[0]. Its
            // coords keep only the ends, (100, 100) and (300, 100).
            Host.Drag(layout, 100, 100, 200, 100, 300, 100);
            SketchManager.currentFunction = SketchManager.DrawingFunctions.TextFeld;
            // The text field's first two coords are its ends, (400, 400) and (600, 500), so only
            // four values are compared.
            Host.Drag(layout, 400, 400, 500, 450, 600, 500);
            SketchManager.currentFunction = SketchManager.DrawingFunctions.LinieFrei;
            // A free line: the down, three moves, and the up that repeats the last move give the
            // five coords checked below.
            Host.Drag(layout, 100, 300, 150, 320, 200, 300, 250, 310);
            // A tool the sketch does not draw (a plain line) makes nothing.
            SketchManager.currentFunction = SketchManager.DrawingFunctions.Linie;
            Host.Drag(layout, 700, 100, 800, 100);

            var arrow = (SketchArrowView)SketchManager.objects[0];
            var box = (SketchTextFieldView)SketchManager.objects[1];
            var stroke = (FreeLineView)SketchManager.objects[2];
            Assert.Equal(3, layout.ChildCount);
            Assert.Equal(new[] { 100f, 100, 300, 100 }, Xy(arrow));
            Assert.Equal(new[] { 400f, 400, 600, 500 }, Xy(box).Take(4));
            Assert.Equal(5, stroke.coords.Count);
            // The arrow is red although this test set no colour.
            Assert.Equal(ColorProvider.FromRGB(OrgaColors.Red), arrow.color);

            // Selecting the stroke shows its frame; drawing it must not move its first point.
            Host.Tap(layout, 150, 320);
            // A tap at (150, 320), a point of the stroke, makes it the current object.
            Assert.Same(stroke, SketchManager.currentObject);
            Host.Frame(layout);
            Assert.Equal(new[] { 100f, 300 }, Xy(stroke).Take(2));

            // The first touch selects the arrow, the next drags it, a tap opens its label editor.
            Host.Tap(layout, 200, 100);
            Assert.True(arrow.drawHandles && !stroke.drawHandles);
            // Dragging the selected arrow from (200, 100) to (250, 150) moves both ends by (50,
            // 50): (100, 100)–(300, 100) becomes (150, 150)–(350, 150).
            Host.Drag(layout, 200, 100, 250, 150);
            Assert.Equal(new[] { 150f, 150, 350, 150 }, Xy(arrow));
            Host.Tap(layout, 250, 150);
            // The label editor is the popup shown last, and its text box is found by resource id.
            var popup = PopupWindow.Showing.Last();
            var edit = popup.ContentView.FindViewById<EditText>(Resource.Id.editText);
            // The typed text reaches arrow.text at once, before Done is pressed.
            edit.Append("Wall");
            Assert.Equal("Wall", arrow.text);
            edit.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
            Assert.False(popup.IsShowing);

            SketchManager.SaveSketch(file);
            var saved = SketchXML.LoadFromXML(file);
            // Saving gives both the sketch and its image non-empty ids.
            Assert.False(string.IsNullOrEmpty(saved.GUID));
            Assert.False(string.IsNullOrEmpty(saved.ImageGUID));

            // Init and LoadSketch read the saved file back into the static state.
            // DrawAllObjectsOnLayout puts the three objects on a new layout.
            SketchManager.Init();
            SketchManager.LoadSketch(Host.Activity, file);
            var loaded = Host.Show(new SketchLayout(Host.Activity), 1000, 800);
            loaded.DrawAllObjectsOnLayout();
            Assert.Equal(3, loaded.ChildCount);
            var arrow2 = Assert.IsType<SketchArrowView>(SketchManager.objects[0]);
            // The moved position, the label and the colour survive the round trip, and the free
            // line keeps every coordinate.
            Assert.Equal(new[] { 150f, 150, 350, 150 }, Xy(arrow2));
            Assert.Equal("Wall", arrow2.text);
            Assert.Equal(arrow.color, arrow2.color);
            Assert.IsType<SketchTextFieldView>(SketchManager.objects[1]);
            Assert.Equal(Xy(stroke), Xy(Assert.IsType<FreeLineView>(SketchManager.objects[2])));
            Host.Frame(loaded);
        }
    }
}
