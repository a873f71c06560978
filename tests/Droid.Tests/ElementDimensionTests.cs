/*
 * Drives the element dimension layout for a position with three horizontal coordinates: a full
 * dimension (default 1000) and two parts (500 each). The layout is shown over a 400 x 300 drawing,
 * and text is typed into the arrows' fields. The test checks auto-filled parts, chain errors, the
 * tolerance dialog, the change count and the stored PositionDimension rows. The constructor opens
 * the shared Host before each test.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views.InputMethods;
using Android.Widget;
using Nordator.Mobile.Components.Database;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.Data;
using Xunit;
using Path = System.IO.Path;

namespace Droid.Tests
{
    public class ElementDimensionTests
    {
        public ElementDimensionTests() { Host.Open(); }

        /// <summary>
        /// Type clears the field only when it is already focused, appends one character at a time
        /// like key presses, and commits with Done.
        /// </summary>
        static void Type(WSArrowView arrow, string value)
        {
            if (arrow.dimText.IsFocused) arrow.dimText.Text = "";
            arrow.dimText.RequestFocus();
            foreach (var c in value) arrow.dimText.Append(c.ToString());
            arrow.dimText.OnEditorAction(ImeAction.Done);
        }

        [Fact]
        public void EditingADimensionFillsTheAutoPartsChecksTheChainWarnsAndSaves()
        {
            var projects = new Projects();
            projects.LoadMainList();
            var project = new Project { Name = "Dims", GUID = Nordator.Mobile.Components.GUIDGenerator.GetNewGUID() };
            projects.AddNewEntry(project);
            var position = project.Positions.CreateNewEntry(project, "Pos 1", false);
            position.Instances.GenerateNewInstances(1);
            var instance = position.Instances[0];
            var coords = position.DimensionCoordinates;
            coords.AddNewEntry(new DimensionCoordinate { Orientation = 1, Full = true, X0 = 0, X1 = 400, DefaultValue = "1000" });
            coords.AddNewEntry(new DimensionCoordinate { Orientation = 1, PartialNo = 1, X0 = 0, X1 = 200, DefaultValue = "500" });
            coords.AddNewEntry(new DimensionCoordinate { Orientation = 1, PartialNo = 2, X0 = 400, X1 = 200, DefaultValue = "500" });
            // One PositionDimension is generated per coordinate and saved together with the
            // project.
            instance.PositionDimensions.GenerateNewPositionDimensions(instance, coords);
            projects.Save();

            // A 400 x 300 drawing (PNG header only).
            var png = Path.Combine(Host.Folder, "element.png");
            File.WriteAllBytes(png, new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 1, 144, 0, 0, 1, 44 });
            var parent = Host.Show(new FrameLayout(Host.Activity), 1200, 1000);
            var layout = new ElementDimensionLayout(Host.Activity, new ElementDimensionLayout.Props { parent = parent, filename = png, dimCoords = coords.ToList(), instance = instance, mas = 0.05f });
            parent.AddView(layout);
            int changed = 0;
            layout.ElementDimensionChanged += () => changed++;

            var full = layout.arrowsH[0];
            var part1 = layout.arrowsH[1];
            var part2 = layout.arrowsH[2];
            Assert.Equal(new[] { "1000", "500", "500" }, layout.arrowsH.Select(a => a.dimText.Text));
            // part2 sits at 200 drawing units, scaled to screen by layout.ratio.
            Assert.Equal((int)(200 * layout.ratio), part2.X);

            part1.dimText.RequestFocus();
            // Focusing part1 shows part2's auto switch, and clicking it lets part2 be calculated.
            Assert.True(part2.ShowAutoSwitch);
            part2.autoSwitch.PerformClick();
            // 1000 - 300 leaves 700 for part2; this raises one change event and stores 300 and the
            // auto flag.
            Type(part1, "300");
            Assert.Equal("700", part2.dimText.Text);
            Assert.Equal(1, changed);
            var stored = DatabaseConnection.GetConnection().Query<PositionDimension>("SELECT * FROM PositionDimension WHERE InstanceID = ?", instance.ID);
            Assert.Equal("300", stored.Single(d => d.CoordinateID == coords[1].ID).Value);
            Assert.True(stored.Single(d => d.CoordinateID == coords[2].ID).IsAutoCalced);

            // A part of 1200 exceeds the full 1000, so only a toast appears and no change is
            // counted; 300 is typed again to restore a valid chain.
            Type(part1, "1200");
            Assert.Equal("Incorrect values", Toast.Shown.Last().Text);
            Assert.Equal(1, changed);
            Type(part1, "300");

            // 49 off the start value 1000 stays within 5 %; 100 off exceeds it by 5.00 %.
            int dialogs = AlertDialog.Shown.Count;
            Type(full, "951");
            Assert.Equal(dialogs, AlertDialog.Shown.Count);
            Type(full, "1100");
            // 1100 - 300 gives 800 for part2; the percentage is formatted with the current
            // culture, as the dialog text is.
            Assert.Equal("800", part2.dimText.Text);
            Assert.Equal("Exceeded by " + 5.ToString("0.00") + "%", AlertDialog.Shown.Last().Message);
            // The neutral button closes the dialog.
            AlertDialog.Shown.Last().GetButton((int)Android.Content.DialogButtonType.Neutral).PerformClick();
            Assert.False(AlertDialog.Shown.Last().IsShowing);

            // A comma-decimal value is shown as 1000 once the arrows are refreshed.
            instance.PositionDimensions[0].Value = "1000,5";
            layout.refreshArrows();
            Assert.Equal("1000", full.dimText.Text);
        }
    }
}
