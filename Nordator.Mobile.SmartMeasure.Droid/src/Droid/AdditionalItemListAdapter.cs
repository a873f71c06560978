/*
 * Binds each entry of a comments collection to a list cell showing an editable title, the entry's
 * date and either a text preview or a picture thumbnail. Edits to the title are written straight
 * back into the entry. Tapping a cell marks the current project as changed and opens the text
 * editor or the sketch tool on the entry's file. Long-pressing asks for confirmation, then deletes
 * the entry, saves the collection and refreshes the list. The current project is found anew each
 * time by matching ProjectsProvider's ProjID against its project list.
 */
using System;
using System.Linq;
using System.IO;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Graphics;
using Android.Provider;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Framework.Translation;
using Path = System.IO.Path;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    class AdditionalItemListAdapter : BaseAdapter
    {
        /// <summary>
        /// The activity supplies the inflater, system services and dialogs, and starts the editors;
        /// _comments is both the data source and what edits and deletions change.
        /// </summary>
        Activity _activity;
        Data.Comments _comments;

        public AdditionalItemListAdapter(Activity activity, Data.Comments comments)
        {
            _activity = activity;
            _comments = comments;
        }
        public override int Count
        {
            get
            {
                return _comments.Count;
            }
        }
        /// <summary>
        /// No Java object is returned for any row; row data is reached through its position in
        /// _comments.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
        public override long GetItemId(int position)
        {
            // The row id is the comment's own ID rather than its position.
            return _comments[position].ID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A fresh cell is inflated on every call and convertView is not reused, so the
            // handlers below are attached to a new view each time.
            convertView = _activity.LayoutInflater.Inflate(Resource.Layout.CommentCell, null);

            TextView textCommentTitle = convertView.FindViewById<TextView>(Resource.Id.textCommentTitle);
            TextView textCommentDate = convertView.FindViewById<TextView>(Resource.Id.textDate);
            TextView textCommentText = convertView.FindViewById<TextView>(Resource.Id.textTextPreview);
            ImageView imageAdditionalViewImg = convertView.FindViewById<ImageView>(Resource.Id.imageCommentPreview);
            LinearLayout commentBack = convertView.FindViewById<LinearLayout>(Resource.Id.layoutCommentCell);

            textCommentTitle.Hint = GlobalTranslation.Instance.Tx("Beschreibung", 500, 454);
            textCommentTitle.Text = _comments[position].PreviewText;
            // Every keystroke is copied into the entry's PreviewText; this handler does not save
            // the collection.
            textCommentTitle.TextChanged += (sender, e) =>
            {
                _comments[position].PreviewText = textCommentTitle.Text;
            };
            textCommentTitle.EditorAction += (sender, e) =>
            {
                // On Done, focus moves to the activity's description field and the keyboard is
                // hidden using the title's window token.
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {
                    TextView descView = _activity.FindViewById<TextView>(Resource.Id.editDescriptionText);
                    descView.RequestFocus();

                    Android.Views.InputMethods.InputMethodManager imm = _activity.GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
                    imm.HideSoftInputFromWindow(textCommentTitle.WindowToken, 0);
                }
            };
            // Selecting all on focus lets a tap followed by typing replace the whole title.
            textCommentTitle.SetSelectAllOnFocus(true);

            textCommentDate.Text = _comments[position].Date.ToString();

            commentBack.LongClick += (snd, e) =>
            {
                // The cell shrinks to 90% while the confirmation is open; No scales it back to
                // full size.
                convertView.Animate().ScaleX(0.9f);
                convertView.Animate().ScaleY(0.9f);

                var dlg = new AlertDialog.Builder(_activity)
                    .SetTitle(GlobalTranslation.Instance.Tx("Bestätigung", 500, 455))
                    .SetMessage(GlobalTranslation.Instance.Tx("Soll das Element wirklich gelöscht werden?", 500, 456))
                    .SetNegativeButton(GlobalTranslation.Instance.Tx("Nein", 500, 457), (s, a) =>
                    {
                        convertView.Animate().ScaleX(1.0f);
                        convertView.Animate().ScaleY(1.0f);
                    })
                    .SetPositiveButton(GlobalTranslation.Instance.Tx("Ja", 500, 458), (s, a) =>
                    {
                        // Takes the first project whose ID equals ProjID; ToList()[0] throws if
                        // none matches.
                        Data.Project thisProject = ProjectsProvider.Instance.projects.Where(x => x.ID == ProjectsProvider.Instance.ProjID).ToList()[0];
                        thisProject.HasChanges = true;

                        // Deletes by the position captured when this cell was bound, then saves so
                        // the removal persists.
                        _comments.DeleteEntry(position);
                        _comments.Save();

                        convertView.Animate().ScaleX(0.0f);
                        convertView.Animate().ScaleY(0.0f).WithEndAction(new Java.Lang.Runnable (() => {
                        }));

                        // Rebuilds the list from the now shorter collection while the cell shrinks
                        // to zero.
                        NotifyDataSetChanged();
                    })
                    .Create();
                dlg.Show();
            };

            // The type picks the visible preview: text hides the image, picture hides the text;
            // any other type leaves both as inflated.
            if (_comments[position].CommentType == Data.Comments.CommentType.Text)
            {
                imageAdditionalViewImg.Visibility = ViewStates.Gone;
                textCommentText.Visibility = ViewStates.Visible;

                commentBack.Click += (snd, e) =>
                {
                    Data.Project thisProject = ProjectsProvider.Instance.projects.Where(x => x.ID == ProjectsProvider.Instance.ProjID).ToList()[0];
                    thisProject.HasChanges = true;

                    // Text comments live in their FilePath, for example "<comment folder>/ab12.rtf".
                    string txtPath = _comments[position].FilePath;

                    // The editor receives the file path under the extra "filename"; the project is
                    // marked changed before editing starts.
                    var intent = new Intent(_activity, typeof(TextEditorActivity));
                    intent.PutExtra("filename", txtPath);
                    _activity.StartActivity(intent);
                };

                string commentFilePath = _comments[position].FilePath;
                // The preview is filled only if the file exists, and a read error leaves it empty
                // instead of escaping from GetView.
                if (System.IO.File.Exists(commentFilePath))
                {
                    string textContent = "";
                    try
                    {
                        textContent = System.IO.File.ReadAllText(commentFilePath);
                    }
                    catch (Exception)
                    {
                        textContent = "";
                    }

                    textCommentText.Text = textContent;
                }
            }
            else if (_comments[position].CommentType == Data.Comments.CommentType.Picture)
            {
                imageAdditionalViewImg.Visibility = ViewStates.Visible;
                textCommentText.Visibility = ViewStates.Gone;

                commentBack.Click += (snd, e) =>
                {
                    Data.Project thisProject = ProjectsProvider.Instance.projects.Where(x => x.ID == ProjectsProvider.Instance.ProjID).ToList()[0];
                    thisProject.HasChanges = true;

                    string fName = _comments[position].FilePath;

                    // The sketch tool receives the raw FilePath under the extra "imagePath", not
                    // the InstPath-combined path used for the thumbnail.
                    var intent = new Intent(_activity, typeof(SketchToolActivity));
                    intent.PutExtra("imagePath", fName);
                    _activity.StartActivity(intent);
                };

                // An empty FilePath leaves the image as inflated; if FilePath is absolute,
                // Path.Combine returns it unchanged.
                if (_comments[position].FilePath != "")
                {
                    string filePath = Path.Combine(SettingsProvider.Instance.InstPath, _comments[position].FilePath);


                    // if edited file exists
                    string editedImageFilePath = Path.Combine(Path.GetDirectoryName(filePath), "sketch_" + Path.GetFileName(filePath));
                    // For picture d/a.jpg, an edited copy d/sketch_a.jpg is shown instead when it
                    // exists.
                    if (File.Exists(editedImageFilePath))
                    {
                        filePath = editedImageFilePath;
                    }

                    Android.Net.Uri capturedFileUri = Android.Net.Uri.FromFile(new Java.IO.File(filePath));
                    imageAdditionalViewImg.SetImageBitmap(ImageTool.getThumbnail(_activity, capturedFileUri, 100));
                }
            }

            return convertView;
        }
    }
}
