using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// Sketches on the picture the "imagePath" extra names: the current instance's picture comment
	/// with that picture keeps the sketch in its SketchXML, loaded on start and written by Save.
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
			comment = ProjectsProvider.Instance.GetCurrnetInstance().Comments.First(c => c.FilePath == imagePath);
			FindViewById<ImageView>(Resource.Id.imageSketch).SetImageBitmap(ImageTool.DecodeFile(imagePath));

			SketchManager.Init();
			// The toolbars show what the sketch draws first.
			DrawManager.CurrentFunction = DrawManager.DrawingFunctions.Pfeil;
			DrawManager.CurrentColor = SketchManager.currentColor;
			SketchManager.LoadSketch(this, XmlPath);
			FindViewById<SketchLayout>(Resource.Id.layoutSketch).DrawAllObjectsOnLayout();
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
				var logic = new AdditionalItemsLogic(ProjectsProvider.Instance.GetCurrentProject(), ProjectsProvider.Instance.GetCurrnetInstance(), null);
				logic.SetSelectedComment(comment);
				logic.SketchEdited();
				Finish();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}
	}
}
