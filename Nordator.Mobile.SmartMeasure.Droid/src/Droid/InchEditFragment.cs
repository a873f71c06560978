/*
 * Dialog for entering a length in inches as a whole number and a fraction. The constructor turns
 * the millimetre value into an Inch. OnActivityCreated fills the fields from it unless isNull is
 * set, and wires the OK button. On OK the fields are parsed into that Inch and validated. A valid
 * value is sent back to the target fragment as millimetres, inch text, an isNull flag and the
 * field ID, and the dialog closes; an invalid one shows a toast and keeps the dialog open. The
 * opener must set a target fragment and request code.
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
    public class InchEditFragment : DialogFragment
    {
        private float _valueInMm;
        /// <summary>
        /// The working value; the OK handler overwrites its number and fraction in place.
        /// </summary>
        private Inch _valueInInch;
        private bool _isNull;
        private string _fieldID;

        /// <summary>
        /// isNull marks a field with no value, so the inputs start empty.
        /// </summary>
        public InchEditFragment(float valueInMm, string fieldID, bool isNull = false)
        {
            _valueInMm = valueInMm;
            _valueInInch = new Inch(valueInMm);
            _isNull = isNull;
            _fieldID = fieldID;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The title is set here, where Dialog already exists, before the content view is
            // returned.
            Dialog.SetTitle(GlobalTranslation.Instance.Tx("Wert eingeben", 500, 481));
            View view = inflater.Inflate(Resource.Layout.InchEdit, container, false);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            LinearLayout backLayout = View.FindViewById<LinearLayout>(Resource.Id.backLayout);
            Button btnOk = View.FindViewById<Button>(Resource.Id.btnInchDone);
            EditText editNumber = View.FindViewById<EditText>(Resource.Id.editNumber);
            EditText editNumerator = View.FindViewById<EditText>(Resource.Id.editNumerator);
            EditText editDenominator = View.FindViewById<EditText>(Resource.Id.editDenominator);

            if (!_isNull)
            {
                editNumber.Text = _valueInInch.Number.ToString();
                // A zero numerator leaves both fraction fields empty, so an Inch with number 5 and
                // numerator 0 prefills as "5", "", "".
                editNumerator.Text = _valueInInch.Numerator == 0 ? "" : _valueInInch.Numerator.ToString();
                editDenominator.Text = _valueInInch.Numerator == 0 ? "" : _valueInInch.Denominator.ToString();
            }
            

            // Moving each cursor to the end lets typing continue after the prefilled digits.
            editNumber.SetSelection(editNumber.Text.Length);
            editNumerator.SetSelection(editNumerator.Text.Length);
            editDenominator.SetSelection(editDenominator.Text.Length);
            editNumber.RequestFocus();

            btnOk.Click += (sender, e) =>
                {
                    // Text that is not an integer or is too large (more than ten digits, say)
                    // becomes -1, which Validate refuses.
                    int parsed;
                    _valueInInch.Number = editNumber.Text == "" ? 0 : int.TryParse(editNumber.Text, out parsed) ? parsed : -1;
                    _valueInInch.Numerator = editNumerator.Text == "" ? 0 : int.TryParse(editNumerator.Text, out parsed) ? parsed : -1;
                    // A fully empty fraction becomes 0/2 so it passes as zero; a denominator with
                    // no numerator, or a numerator with an empty or unreadable denominator, becomes
                    // 0 and is left to Validate.
                    if (editNumerator.Text == "")
                    {
                        if (editDenominator.Text == "")
                        {
                            _valueInInch.Denominator = 2;
                        }
                        else
                        {
                            _valueInInch.Denominator = 0;
                        }
                    }
                    else
                    {
                        _valueInInch.Denominator = int.TryParse(editDenominator.Text, out parsed) ? parsed : 0;
                    }

                    if (_valueInInch.Validate())
                    {
                        // ReduceFraction runs only once Validate has accepted the parsed parts.
                        _valueInInch.ReduceFraction();
                        var intent = new Intent();
                        // isNull is true only when all three fields are empty; the millimetre
                        // value, then built from 0 and 0/2, is still sent.
                        if (editNumber.Text == "" && editNumerator.Text == "" && editDenominator.Text == "")
                        {
                            intent.PutExtra("isNull", true);
                        }
                        else
                        {
                            intent.PutExtra("isNull", false);
                        }
                        intent.PutExtra("floatValueInMm", Inch.InchToMm(_valueInInch));
                        intent.PutExtra("stringInch", _valueInInch.ToString());
                        intent.PutExtra("fieldID", _fieldID);
                        // TargetFragment must have been set by the opener; the result goes
                        // straight to its OnActivityResult with Result.Ok and TargetRequestCode.
                        TargetFragment.OnActivityResult(TargetRequestCode, Result.Ok, intent);
                        Dialog.Dismiss();
                    }
                    else
                    {
                        // The dialog stays open so the input can be corrected and OK pressed
                        // again.
                        Toast.MakeText(this.Activity, "Invalid value!", ToastLength.Long).Show();
                    }
                };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }
}
