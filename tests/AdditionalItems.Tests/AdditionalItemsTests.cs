/*
 * Drives the app's additional-items screen through the test host, one UI step per test, against a
 * Server fixture that takes the service calls. All steps share one static data directory, the
 * app's singletons (ProjectsProvider, SettingsProvider) and whatever screen the previous step left
 * open, so each step depends on the ones before it and cannot run alone; only Step1 starts the
 * app. The helpers find views in Host.Current, reload comments from storage to check what was
 * saved, synthesize touch gestures and read sketch objects back as coordinate arrays for
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using ICSharpCode.SharpZipLib.Zip;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Droid;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using SmartMeasure.Tests;
using Resource = Nordator.Mobile.SmartMeasure.Droid.Resource;

namespace AdditionalItems.Tests
{
    /// <summary>
    /// The additional-items tab of the demo project's first instance, step by step in one
    /// installation (steps run in the order of their names).
    /// </summary>
    [TestCaseOrderer("SmartMeasure.Tests.ByName", "AdditionalItems.Tests")]
    public class AdditionalItemsTests : IClassFixture<Server>
    {
        /// <summary>
        /// A new GUID in the "N" format (32 hex digits, no hyphens) gives each test run its own
        /// temp folder, so projects stored by an earlier run cannot leak into these steps.
        /// </summary>
        static readonly string DataDir = Path.Combine(Path.GetTempPath(), "smartmeasure-ai-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Tab index handed to GetTabAt; Step3 leaves this tab with ShowTab(0) and comes back with
        /// ShowTab(AdditionalTab).
        /// </summary>
        const int AdditionalTab = 3;
        /// <summary>
        /// Ticket sent with every Update and Upload; the server files uploads under it, so the
        /// server.PathOf lookups in Steps 5 and 6 start with it too.
        /// </summary>
        const string Ticket = "T-1";
        readonly Server server;

        public AdditionalItemsTests(Server server)
        {
            this.server = server;
        }

        /// <summary>
        /// Runs once, before the first step constructs the class, so the host is initialized with
        /// DataDir before StartWithDemo in Step1.
        /// </summary>
        static AdditionalItemsTests()
        {
            SmartMeasure.Tests.AppTestHost.Init(DataDir);
        }

        /// <summary>
        /// Looks the view up in whichever activity Host.Current is at the moment of the call, so
        /// the same id can resolve in the main screen or in the sketch screen.
        /// </summary>
        static T View<T>(int id) where T : Android.Views.View { return Host.Current.FindViewById<T>(id); }

        static Comments Comments { get { return ProjectsProvider.Instance.GetCurrentInstance().Comments; } }

        static GridView Grid { get { return View<GridView>(Resource.Id.gridComments); } }

        /// <summary>
        /// Rows are grid children counted from 0, so a comment just added at the end sits at the
        /// old ChildCount.
        /// </summary>
        static T Row<T>(int index, int id) where T : Android.Views.View { return Grid.GetChildAt(index).FindViewById<T>(id); }

        /// <summary>The comments as stored.</summary>
        static Comments Stored()
        {
            // A fresh Comments object loaded from storage, so asserts see only what was saved and
            // not unsaved edits on the shared instance.
            var stored = new Comments(ProjectsProvider.Instance.GetCurrentInstance());
            stored.Load();
            return stored;
        }

        static void ShowInstance(Position position, Instance instance)
        {
            // The selection is set on the provider before ShowSelectedInstance, which takes no
            // arguments.
            ProjectsProvider.Instance.PosID = position.ID;
            ProjectsProvider.Instance.InstID = instance.ID;
            ((MainActivity)Host.Current).ShowSelectedInstance();
            ShowTab(AdditionalTab);
        }

        /// <summary>The main screen's Update or Upload against the server stand-in; returns what it reports.</summary>
        string Choose(int item)
        {
            // Set on every call so the app sends the test ticket to this fixture's server.
            SettingsProvider.Instance.TicketID = Ticket;
            SettingsProvider.Instance.ServiceURL = server.Url;
            // The toast count taken before the menu action lets RunUntil wait for exactly the new
            // toast; its text is the result, such as "1 project(s) updated".
            int before = Toast.Shown.Count;
            Host.Current.SelectMenuItem(item);
            Host.RunUntil(() => Toast.Shown.Count > before);
            return Toast.Shown.Last().Text;
        }

        /// <summary>The sketched picture SketchToolActivity wrote beside the comment's picture.</summary>
        static byte[] Sketched(Comment comment)
        {
            // For a picture at .../abc.jpg the sketch is read from .../sketch_abc.jpg.
            return File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(comment.FilePath), "sketch_" + Path.GetFileName(comment.FilePath)));
        }

        static void ShowTab(int tab)
        {
            Host.Current.ActionBar.SelectTab(Host.Current.ActionBar.GetTabAt(tab));
            // Runs the work the tab switch queued, so the tab's views exist before the caller
            // looks them up.
            Host.RunPending();
        }

        /// <summary>
        /// Event clock shared by all gestures; it only grows, so each gesture starts after the
        /// previous one ended.
        /// </summary>
        static long clock = 1000;

        /// <summary>One finger on the screen: down at the first point, through the others, up at the last.</summary>
        static void Touch(params float[] xy)
        {
            var screen = Host.Current.Window.DecorView;
            // Traced for Touch(100, 400, 200, 400, 300, 400) as the first call: down at 2000 on
            // (100, 400), moves at 2100 to (200, 400) and at 2200 to (300, 400), up at 2250 on
            // (300, 400). With a single point there are no moves, so it is a tap.
            long down = clock += 1000;
            screen.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, xy[0], xy[1], MetaState.None));
            for (int i = 2; i < xy.Length; i += 2)
                screen.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 100, MotionEventActions.Move, xy[i], xy[i + 1], MetaState.None));
            screen.DispatchTouchEvent(MotionEvent.Obtain(down, clock += 50, MotionEventActions.Up, xy[xy.Length - 2], xy[xy.Length - 1], MetaState.None));
        }

        static List<SketchView> Sketch()
        {
            var layout = View<SketchLayout>(Resource.Id.layoutSketch);
            // Every child of the sketch layout is cast to SketchView; their order is the drawing
            // order, as Step2 checks.
            return Enumerable.Range(0, layout.ChildCount).Select(i => (SketchView)layout.GetChildAt(i)).ToList();
        }

        static float[] Xy(SketchView o) { return o.coords.SelectMany(p => new[] { p.X, p.Y }).ToArray(); }

        [Fact]
        public void Step1_ATextCommentIsAddedAndItsTextEdited()
        {
            // Only this step starts the app; every later step continues on the demo project and
            // the screens this one leaves.
            SmartMeasure.Tests.AppTestHost.StartWithDemo();
            var provider = ProjectsProvider.Instance;
            var position = provider.LoadPositionsMainList(provider.ProjID)[0];
            provider.PosID = position.ID;
            provider.InstID = position.Instances[0].ID;
            ((MainActivity)Host.Current).ShowSelectedInstance();
            ShowTab(AdditionalTab);
            // The new text comment is expected at this index.
            int count = Grid.ChildCount;

            Host.Current.SelectMenuItem(Resource.Id.menu_add_text);
            Assert.Equal(count + 1, Grid.ChildCount);
            // Clicking the new row opens the text editor; saving its text returns to MainActivity.
            Row<LinearLayout>(count, Resource.Id.layoutCommentCell).PerformClick();
            Host.RunPending();
            View<EditText>(Resource.Id.editTextEditor).Text = "Sill 20 mm lower";
            Host.Current.SelectMenuItem(Resource.Id.menu_SaveText);
            Host.RunPending();

            Assert.IsType<MainActivity>(Host.Current);
            Assert.Equal("Sill 20 mm lower", Row<TextView>(count, Resource.Id.textTextPreview).Text);
            // The last stored comment is the one just saved, and its file holds the text.
            var comment = Stored().Last();
            Assert.Equal(Comments.CommentType.Text, comment.CommentType);
            Assert.Equal("Sill 20 mm lower", File.ReadAllText(comment.FilePath));
        }

        [Fact]
        public void Step2_APictureCommentIsSketchedSavedAndShownAgainWhenReopened()
        {
            // The camera action takes this existing picture of the instance as its photo.
            Host.CameraImage = Directory.GetFiles(Path.Combine(SettingsProvider.Instance.InstPath, PathProvider.GetPicturesFolder()), "*.jpg")[0];
            int count = Grid.ChildCount;
            Host.Current.SelectMenuItem(Resource.Id.menu_camera);
            Host.RunPending();

            Assert.Equal(count + 1, Grid.ChildCount);
            Assert.Equal(100, Row<ImageView>(count, Resource.Id.imageCommentPreview).Drawable.IntrinsicWidth);
            Row<LinearLayout>(count, Resource.Id.layoutCommentCell).PerformClick();
            Host.RunPending();
            // A stroke with the tool the sketch screen starts with; it is later expected back as
            // an arrow holding only its end points, (100, 400) to (300, 400).
            Touch(100, 400, 200, 400, 300, 400);
            View<ImageView>(Resource.Id.imgIcoLinieFrei).PerformClick();
            // The third icon of the colour sub-toolbar; its IconColor must become the colour of
            // the line drawn next.
            var green = (ColorsIconView)View<ToolBarLayout>(Resource.Id.layoutSubToolbar).GetChildAt(2);
            green.PerformClick();
            Touch(100, 700, 150, 720, 200, 700);
            View<ImageView>(Resource.Id.imgIcoTextFeld).PerformClick();
            // With the text tool a drag places a text field, and two taps inside it open a popup
            // whose EditText takes the label.
            Touch(400, 500, 500, 550, 600, 600);
            Touch(500, 550);
            Touch(500, 550);
            PopupWindow.Showing.Last().ContentView.FindViewById<EditText>(Nordator.Mobile.Components.Droid.Resource.Id.editText).Append("Sill");
            Host.Current.SelectMenuItem(Resource.Id.menu_Save);
            Host.RunPending();

            Assert.IsType<MainActivity>(Host.Current);
            var comment = Comments.Last();
            Assert.True(comment.Edited);
            // The arrow, line and text are saved in the comment's sketch XML.
            Assert.Equal(3, SketchXML.LoadFromXML(Path.Combine(comment.Folder, comment.XmlFileName)).DrawnObjects.Count);
            // Reopening the comment must show the sketch picture and the three objects in drawing
            // order.
            Row<LinearLayout>(count, Resource.Id.layoutCommentCell).PerformClick();
            Host.RunPending();
            Assert.True(View<ImageView>(Resource.Id.imageSketch).Drawable.IntrinsicWidth > 0);
            var shown = Sketch();
            Assert.Equal(new[] { 100f, 400, 300, 400 }, Xy(Assert.IsType<SketchArrowView>(shown[0])));
            var line = Assert.IsType<FreeLineView>(shown[1]);
            Assert.Equal("Sill", Assert.IsType<SketchTextFieldView>(shown[2]).text);
            // Only the free line's first point is pinned; its later points are not checked.
            Assert.Equal(new[] { 100f, 700 }, Xy(line).Take(2));
            Assert.Equal(green.IconColor.ToArgb(), line.color.ToArgb());
            // Back leaves the sketch screen so Step3 starts on the main screen's tab.
            Host.Current.OnBackPressed();
            Host.RunPending();
        }

        [Fact]
        public void Step3_ARenamedTitleIsStoredWhenTheTabIsLeft()
        {
            var title = Row<EditText>(0, Resource.Id.textCommentTitle);
            title.Text = "Sill";
            // Done on the title moves focus to the description field, and leaving the tab then
            // stores the new title as the first comment's PreviewText.
            title.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
            Assert.True(View<EditText>(Resource.Id.editDescriptionText).IsFocused);
            ShowTab(0);

            Assert.Equal("Sill", Stored()[0].PreviewText);
            ShowTab(AdditionalTab);
            Assert.Equal("Sill", Row<EditText>(0, Resource.Id.textCommentTitle).Text);
        }

        [Fact]
        public void Step4_ALongPressDeletesACommentOnlyWhenConfirmed()
        {
            int count = Grid.ChildCount;
            var comment = Comments[0];
            // A long press asks for confirmation; the negative button must keep the row and leave
            // it at full scale.
            Row<LinearLayout>(0, Resource.Id.layoutCommentCell).PerformLongClick();
            AlertDialog.Shown.Last().GetButton((int)Android.Content.DialogButtonType.Negative).PerformClick();

            Assert.Equal(count, Grid.ChildCount);
            Assert.Equal(1f, Grid.GetChildAt(0).ScaleX);
            Row<LinearLayout>(0, Resource.Id.layoutCommentCell).PerformLongClick();
            // Confirming removes the row, the stored comment and the comment's folder.
            AlertDialog.Shown.Last().GetButton((int)Android.Content.DialogButtonType.Positive).PerformClick();

            Assert.Equal(count - 1, Grid.ChildCount);
            Assert.DoesNotContain(Stored(), c => c.GUID == comment.GUID);
            Assert.False(Directory.Exists(comment.Folder));
        }

        [Fact]
        public void Step5_TheSketchedPictureIsExportedInPlaceOfThePhoto()
        {
            // The picture comment sketched in Step2.
            var comment = Comments.Last(c => c.Edited);
            var project = ProjectsProvider.Instance.GetCurrentProject();
            Assert.EndsWith(" uploaded", Choose(Resource.Id.action_upload));
            // After the upload the stored positions and the in-memory project agree on every
            // instance's PictureWidth, in the same order.
            Assert.Equal(AppTestHost.StoredPositions().SelectMany(p => p.Instances).Select(i => i.PictureWidth),
                project.Positions.SelectMany(p => p.Instances).Select(i => i.PictureWidth));

            using (var zip = new ZipFile(server.PathOf(Ticket, project.GUID, project.GUID + ".zip")))
            using (var exported = new MemoryStream())
            {
                // Exactly one archive entry under AdditionalPictures/ carries the comment's GUID;
                // its bytes must be the sketched picture and not the original photo.
                zip.GetInputStream(zip.Cast<ZipEntry>().Single(e => e.Name.Contains("AdditionalPictures/" + comment.GUID))).CopyTo(exported);
                Assert.Equal(Sketched(comment), exported.ToArray());
                Assert.NotEqual(File.ReadAllBytes(comment.FilePath), exported.ToArray());
            }
        }

        [Fact]
        public void Step6_AnEditedPictureOfAVersion10ProjectIsUploaded()
        {
            // Puts E1.zip into the ticket's exports folder, which the server lists for the app's
            // Update; the update must then report one updated project.
            server.Put("Dachschraege", Ticket, "exports", "E1.zip");
            Assert.Equal("1 project(s) updated", Choose(Resource.Id.action_update));
            // Single throws unless exactly one project has version 10 after the update.
            var project = ProjectsProvider.Instance.projects.Single(p => p.Version == 10f);
            ProjectsProvider.Instance.ProjID = project.ID;
            var position = ProjectsProvider.Instance.LoadPositionsMainList(project.ID)[0];
            ShowInstance(position, position.Instances[0]);
            Host.CameraImage = Directory.GetFiles(Path.Combine(SettingsProvider.Instance.InstPath, PathProvider.GetPicturesFolder()), "*.jpg")[0];
            Host.Current.SelectMenuItem(Resource.Id.menu_camera);
            Host.RunPending();
            Row<LinearLayout>(Grid.ChildCount - 1, Resource.Id.layoutCommentCell).PerformClick();
            Host.RunPending();
            // Draws with the sketch screen's starting tool; Step7 expects this as an arrow from
            // (1000, 500) to (1400, 500).
            Touch(1000, 500, 1200, 500, 1400, 500);
            Host.Current.SelectMenuItem(Resource.Id.menu_Save);
            Host.RunPending();

            var comment = Comments.Last();
            Assert.EndsWith(" uploaded", Choose(Resource.Id.action_upload));

            // Pictures are filed under the project's AdditionalPicture folder in a folder per guid
            // and version guid, so the search is recursive; exactly one GUID.jpg must be found and
            // hold the sketched bytes.
            var sent = Directory.GetFiles(server.PathOf(Ticket, project.GUID, "AdditionalPicture"), comment.GUID + ".jpg", SearchOption.AllDirectories);
            Assert.Equal(Sketched(comment), File.ReadAllBytes(Assert.Single(sent)));
        }

        [Fact]
        public void Step7_TextAndPictureCommentsAreClonedOntoAnotherInstance()
        {
            var picture = Comments.Last();
            Host.Current.SelectMenuItem(Resource.Id.menu_add_text);
            Row<LinearLayout>(Grid.ChildCount - 1, Resource.Id.layoutCommentCell).PerformClick();
            Host.RunPending();
            View<EditText>(Resource.Id.editTextEditor).Text = "Lintel";
            Host.Current.SelectMenuItem(Resource.Id.menu_SaveText);
            Host.RunPending();
            var text = Comments.Last();
            // Picks the first position with an instance other than the one the comments belong to,
            // whose ID is compared with ElevationId.
            var position = ProjectsProvider.Instance.GetCurrentProject().Positions.First(p => p.Instances.Any(i => i.ID != text.ElevationId));
            var other = position.Instances.First(i => i.ID != text.ElevationId);

            // The text comment is cloned through the target instance's Comments and the picture
            // through CommentInterface; both must then show on the other instance.
            other.Comments.CloneComment(text);
            CommentInterface.CloneComment(picture, other.Comments);
            ShowInstance(position, other);

            int count = Grid.ChildCount;
            // The two clones are the last two rows, text then picture, and the stored count
            // matches the grid, so both were saved.
            Assert.Equal("Lintel", Row<TextView>(count - 2, Resource.Id.textTextPreview).Text);
            Assert.NotNull(Row<ImageView>(count - 1, Resource.Id.imageCommentPreview).Drawable);
            Assert.Equal(count, Stored().Count);
            Row<LinearLayout>(count - 1, Resource.Id.layoutCommentCell).PerformClick();
            Host.RunPending();
            // The cloned picture keeps Step6's arrow and nothing else.
            Assert.Equal(new[] { 1000f, 500, 1400, 500 }, Xy(Assert.IsType<SketchArrowView>(Sketch().Single())));
        }

        [Fact]
        public void Step8_AStrokeAfterALabelEditDraws()
        {
            // Continues in the cloned picture's sketch screen opened by Step7, where the arrow is
            // the only object.
            var arrow = Sketch().Single();
            // Two taps on the arrow's middle open its label popup.
            Touch(1200, 500);
            Touch(1200, 500);
            var edit = PopupWindow.Showing.Last().ContentView.FindViewById<EditText>(Nordator.Mobile.Components.Droid.Resource.Id.editText);
            edit.Append("Lintel");
            edit.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
            View<ImageView>(Resource.Id.imgIcoLinieFrei).PerformClick();
            Touch(1000, 900, 1100, 950, 1200, 900);

            // The free-line stroke after the label edit adds a line, and the arrow keeps its end
            // points.
            Assert.IsType<FreeLineView>(Sketch().Last());
            Assert.Equal(new[] { 1000f, 500, 1400, 500 }, Xy(arrow));
        }

        [Fact]
        public void Step9_AStrokeAfterTappingTheChosenToolAgainDoesNotCrash()
        {
            int count = Sketch().Count;
            // The free-line tool is already chosen from Step8; tapping it again must leave it
            // usable, so the stroke adds exactly one object.
            View<ImageView>(Resource.Id.imgIcoLinieFrei).PerformClick();
            Touch(1000, 1100, 1100, 1150, 1200, 1100);

            Assert.Equal(count + 1, Sketch().Count);
            Host.Current.OnBackPressed();
            Host.RunPending();
        }
    }
}
