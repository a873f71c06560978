using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Path = System.IO.Path;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// Sketches on the picture the "imagePath" extra names: the current instance's picture comment
	/// with that picture keeps the sketch in its SketchXML, loaded on start and written by Save.
	/// Save also writes the sketched picture as "sketch_&lt;name&gt;.jpg" beside the picture and as
	/// the comment's preview.
	/// </summary>
	[Activity(Label = "Smart Measure")]
	public class SketchToolActivity : Activity
	{
		Comment comment;

		string XmlPath { get { return Path.Combine(comment.Folder, comment.XmlFileName); } }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.SketchTool);
			string imagePath = Intent.GetStringExtra("imagePath");
			comment = ProjectsProvider.Instance.GetCurrentInstance().Comments.First(c => c.FilePath == imagePath);
			FindViewById<ImageView>(Resource.Id.imageSketch).SetImageBitmap(ImageTool.DecodeFile(imagePath));

			SketchManager.Init();
			// The toolbars show what the sketch draws first.
			DrawManager.CurrentFunction = DrawManager.DrawingFunctions.Pfeil;
			DrawManager.CurrentColor = SketchManager.currentColor;
			SketchManager.LoadSketch(this, XmlPath);
			var layout = FindViewById<SketchLayout>(Resource.Id.layoutSketch);
			layout.DrawAllObjectsOnLayout();
			// A stroke draws with the tool chosen in the toolbar; with none chosen, with the last one.
			layout.TouchBegin += e => {
				if (DrawManager.CurrentFunction != DrawManager.DrawingFunctions.None)
					SketchManager.currentFunction = (SketchManager.DrawingFunctions)Enum.Parse(typeof(SketchManager.DrawingFunctions), DrawManager.CurrentFunction.ToString());
			};
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.SketchTool, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.menu_Save) {
				SketchManager.SaveSketch(XmlPath);
				var sketch = FindViewById(Resource.Id.layoutSketch);
				var bitmap = Bitmap.CreateBitmap(sketch.Width, sketch.Height, Bitmap.Config.Argb8888);
				var canvas = new Canvas(bitmap);
				FindViewById(Resource.Id.imageSketch).Draw(canvas);
				sketch.Draw(canvas);
				string sketched = Path.Combine(Path.GetDirectoryName(comment.FilePath), "sketch_" + Path.GetFileName(comment.FilePath));
				using (var stream = File.Create(sketched))
					bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
				File.Copy(sketched, Path.Combine(comment.Folder, comment.ImagePrev), true);
				var logic = new AdditionalItemsLogic(ProjectsProvider.Instance.GetCurrentProject(), ProjectsProvider.Instance.GetCurrentInstance(), null);
				logic.SetSelectedComment(comment);
				logic.SketchEdited();
				Finish();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}
	}
}
