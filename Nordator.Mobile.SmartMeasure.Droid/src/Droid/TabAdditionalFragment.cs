using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// The additional-items tab: the current instance's comments, listed by AdditionalItemListAdapter.
	/// The options menu adds a text comment, or a picture comment from the camera or the gallery,
	/// through AdditionalItemsLogic.
	/// </summary>
	public class TabAdditionalFragment : TabFragment, IAdditionalView
	{
		const int reqCodeCamera = 30, reqCodeGallery = 31;

		AdditionalItemsLogic _logic;
		GridView gridComments;
		AdditionalItemListAdapter adapter;
		/// <summary>The picture the camera or gallery is asked for is kept as Pictures/&lt;imageGUID&gt;.jpg.</summary>
		string imageGUID;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			_logic = new AdditionalItemsLogic(_project, _instance, this);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.TabAdditionalFragment, container, false);
			gridComments = view.FindViewById<GridView>(Resource.Id.gridComments);
			return view;
		}

		/// <summary>
		/// The rows are built anew on every return, so they show what the text editor or the sketch
		/// tool changed.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			adapter = new AdditionalItemListAdapter(Activity, _instance.Comments);
			gridComments.Adapter = adapter;
		}

		/// <summary>
		/// The rows write edited titles into the comments; they are stored when the tab is left.
		/// </summary>
		public override void OnPause()
		{
			_instance.Comments.Save();

			base.OnPause();
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.Additional, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId) {
			case Resource.Id.menu_add_text:
				_logic.CreateComment(Comments.CommentType.Text);
				// The rows edit the text in the comment's folder as "<GUID>.rtf", where a clone reads
				// it; the export copies it from FilePath.
				_logic.NewComment.FilePath = Path.Combine(_logic.NewComment.Folder, _logic.NewComment.FileName);
				_instance.Comments.Save();
				_logic.SetProjectHasChanges(true);
				adapter.NotifyDataSetChanged();
				return true;
			case Resource.Id.menu_camera:
				imageGUID = GUIDGenerator.GetNewGUID();
				var camera = new Intent(MediaStore.ActionImageCapture);
				camera.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(new Java.IO.File(PicturePath(imageGUID))));
				StartActivityForResult(camera, reqCodeCamera);
				return true;
			case Resource.Id.menu_photo:
				imageGUID = GUIDGenerator.GetNewGUID();
				var gallery = new Intent();
				gallery.SetType("image/*");
				gallery.SetAction(Intent.ActionGetContent);
				StartActivityForResult(Intent.CreateChooser(gallery, "Select Picture"), reqCodeGallery);
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		static string PicturePath(string guid)
		{
			string folder = Path.Combine(SettingsProvider.Instance.InstPath, PathProvider.GetPicturesFolder());
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, guid + ".jpg");
		}

		/// <summary>
		/// The camera has written the picture to its place; the gallery's picture is copied there.
		/// The new picture comment's sketch is made on it.
		/// </summary>
		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			if (resultCode != Result.Ok || (requestCode != reqCodeCamera && requestCode != reqCodeGallery)) {
				return;
			}
			if (requestCode == reqCodeGallery) {
				using (Stream inS = Activity.ContentResolver.OpenInputStream(data.Data))
				using (FileStream outS = new FileStream(PicturePath(imageGUID), FileMode.Create)) {
					inS.CopyTo(outS);
				}
			}
			_logic.CreateComment(Comments.CommentType.Picture);
			_logic.SetImage(imageGUID);
			_logic.SetProjectHasChanges(true);
		}

		/// <summary>
		/// The picture of the new comment's sketch (AdditionalItemsLogic.SetImage).
		/// </summary>
		public void SetPicture(string path)
		{
			_logic.NewComment.FilePath = path;
			_instance.Comments.Save();
			adapter.NotifyDataSetChanged();
		}
	}
}
