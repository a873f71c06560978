/*
 * Dialog that edits a level value in metres as plain text. The field starts with the given string.
 * OK sends the typed text back to TargetFragment under "valueInM" and closes the dialog.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components.Droid;
using Android.Graphics;
using Nordator.Framework.Translation;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Dialog to edit a level value in metres, kept as raw text.
    /// </summary>
    public class MeasureLevelValueEditFragment : DialogFragment
    {
        /// <summary>
        /// Kept as text, so the value is shown exactly as passed, with no number conversion.
        /// </summary>
        private string _valueInM;

        public MeasureLevelValueEditFragment(string valueInM)
        {
            _valueInM = valueInM;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The title is set through Dialog, so this fragment must be shown as a dialog, where
            // Dialog is set.
            Dialog.SetTitle(GlobalTranslation.Instance.Tx("Wert eingeben", 500, 485));
            View view = inflater.Inflate(Resource.Layout.MeasureLevelValueEdit, container, false);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            EditText editMeasureLevelValue = View.FindViewById<EditText>(Resource.Id.editMeasureLevelValue);
            Button btnOk = View.FindViewById<Button>(Resource.Id.btnMeasureLevelDone);

            editMeasureLevelValue.Text = _valueInM;
            // Puts the caret after the prefilled text, so for "2.5" typing continues after the 5.
            editMeasureLevelValue.SetSelection(editMeasureLevelValue.Text.Length);

            btnOk.Click += (snd, e) =>
                {
                    // Empty input keeps the dialog open; anything else is returned unparsed, so
                    // the receiver must check the number format.
                    if (editMeasureLevelValue.Text != "")
                    {
                        var intent = new Intent();
                        intent.PutExtra("valueInM", editMeasureLevelValue.Text);
                        // TargetFragment must be set before the dialog is shown, since the result
                        // is handed to it directly.
                        TargetFragment.OnActivityResult(TargetRequestCode, Result.Ok, intent);
                        Dialog.Dismiss();
                    }
                };
        }

        /// <summary>
        /// Only calls the base method and adds no behaviour.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }
}
