/*
 * Tests sketch XML storage and the logic behind comments and sketches. The class itself implements
 * IAdditionalView, so AdditionalItemsLogic reports the picture it sets through SetPicture, which
 * records the path for the asserts; the constructor opens the shared test setup before every test.
 */
using System.IO;
using System.Linq;
using Nordator.Mobile.Components;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Xunit;
using static Api.Tests.TestSetup;

namespace Api.Tests
{
    public class SketchTests : IAdditionalView
    {
        string picture;

        public void SetPicture(string path)
        {
            picture = path;
        }

        public SketchTests()
        {
            Open();
        }

        [Fact]
        public void SketchIsSavedOverALongerFileAndLoadedBack()
        {
            Files.ForceDirectories("Sketches");
            var path = "Sketches/s.xml";
            // 8000 zero bytes sit in the file first, so the shorter XML must replace them fully
            // for the load to read it back.
            Files.WriteAllBytes(path, new byte[8000]);
            var arrow = new DrawObjectData { Type = DrawObjectData.ObjectType.Arrow, MainText = "1200" };
            arrow.Coordinates.Add(new PointF(10, 20));
            var sketch = new SketchXML { GUID = "g1", ImageGUID = "img" };
            sketch.AddDrawObject(arrow);
            sketch.SaveToXML(path);

            var loaded = SketchXML.LoadFromXML(path);
            Assert.Equal("g1", loaded.GUID);
            // ImagePath is built from ImageGUID as Pictures/img.jpg under the data folder.
            Assert.Equal(Path.Combine(Folder, "Pictures", "img.jpg"), loaded.ImagePath);
            var drawn = loaded.DrawnObjects.Single();
            Assert.Equal(DrawObjectData.ObjectType.Arrow, drawn.Type);
            Assert.Equal("1200", drawn.MainText);
            Assert.Equal(20, drawn.Coordinates.Single().Y);
            // A file that does not exist loads as null.
            Assert.Null(SketchXML.LoadFromXML("Sketches/missing.xml"));
        }

        [Fact]
        public void CommentsAndSketchesAreCreatedEditedAndCloned()
        {
            var instance = CurrentInstance();
            var project = ProjectsProvider.Instance.GetCurrentProject();
            var logic = new AdditionalItemsLogic(project, instance, this);

            logic.CreateComment(Comments.CommentType.Text, "given");
            Assert.Equal(Comments.CommentType.Text, logic.NewComment.CommentType);
            // A text comment gets a new GUID instead of the one given, while a picture comment
            // keeps it, as sketch-1 below shows.
            Assert.NotEqual("given", logic.NewComment.GUID);

            logic.CreateComment(Comments.CommentType.Picture, "sketch-1");
            Files.ForceDirectories("Pictures");
            Files.WriteAllBytes("Pictures/img.jpg", new byte[] { 1 });
            // SetImage resolves the GUID to Pictures/img.jpg and passes the full path to
            // SetPicture.
            logic.SetImage("img");
            var comment = logic.NewComment;
            Assert.Equal("sketch-1", comment.GUID);
            Assert.Equal(Path.Combine(Folder, "Pictures", "img.jpg"), picture);
            logic.SetSelectedComment(comment);
            logic.SketchEdited();
            Assert.True(comment.Edited);
            Assert.True(project.HasChanges);

            // The clone gets its own GUID and sketch XML but points at the same picture GUID;
            // text, picture and clone make three comments.
            var clone = CommentInterface.CloneComment(comment, instance.Comments);
            Assert.NotEqual(comment.GUID, clone.GUID);
            var sketch = SketchXML.LoadFromXML(clone.Folder + "/" + clone.XmlFileName);
            Assert.Equal(clone.GUID, sketch.GUID);
            Assert.Equal("img", sketch.ImageGUID);
            Assert.Equal(3, instance.Comments.Count);
        }
    }
}
