/*
 * Options dialog for one instance whose single button toggles the instance between Deleted and
 * Active. The button is labelled Restore or Delete depending on the current state. A click flips
 * the state on the Instance object given to the constructor, reports Result.Ok to the target
 * fragment and closes the dialog.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components.Droid;
using Android.Graphics;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Framework.Translation;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    public class InstanceOptionsFragment : DialogFragment
    {
        private Button btnInstanceDelete;
        private Instance _instance;
        private Position _position;

        public InstanceOptionsFragment(Position position, Instance instance)
        {
            _instance = instance;
            _position = position;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.SetTitle(GlobalTranslation.Instance.Tx("Optionen", 500, 482));
            View view = inflater.Inflate(Resource.Layout.InstanceOptionsFragment, container, false);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            btnInstanceDelete = View.FindViewById<Button>(Resource.Id.btnInstanceDelete);

            // The label is chosen once, when the dialog is built; it is not updated after a click
            // because the dialog closes.
            if (_instance.InstanceState == Data.Instance.State.Deleted)
            {
                btnInstanceDelete.Text = GlobalTranslation.Instance.Tx("Wiederherstellen", 500, 483);
            }
            else
            {
                btnInstanceDelete.Text = GlobalTranslation.Instance.Tx("Löschen", 500, 484);
            }

            // Any state other than Deleted becomes Deleted; only Deleted becomes Active.
            btnInstanceDelete.Click += (s, e) =>
                {
                    if (_instance.InstanceState == Data.Instance.State.Deleted)
                    {
                        _instance.InstanceState = Data.Instance.State.Active;
                    }
                    else
                    {
                        _instance.InstanceState = Data.Instance.State.Deleted;
                    }

                    // The intent has no extras, so the receiver learns the new state from the
                    // Instance object itself.
                    var intent = new Intent();
                    TargetFragment.OnActivityResult(TargetRequestCode, Result.Ok, intent);
                    Dialog.Dismiss();
                };
        }
    }
}
