using System.IO;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// Edits the text comment kept in the file the "filename" extra names: Save writes the text
	/// and closes the editor, Discard closes it without writing.
	/// </summary>
	[Activity(Label = "Smart Measure")]
	public class TextEditorActivity : Activity
	{
		string filename;
		EditText editTextEditor;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.TextEditor);
			filename = Intent.GetStringExtra("filename");
			editTextEditor = FindViewById<EditText>(Resource.Id.editTextEditor);
			if (File.Exists(filename)) {
				editTextEditor.Text = File.ReadAllText(filename);
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.TextEditor, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId) {
			case Resource.Id.menu_SaveText:
				File.WriteAllText(filename, editTextEditor.Text);
				Finish();
				return true;
			case Resource.Id.menu_DiscardText:
				Finish();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}
	}
}
