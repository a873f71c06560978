/*
 * Shows a dialog with three actions on one position of a project: copy it, add one instance, or
 * delete it. The position and project come in through the constructor and stay in fields. The
 * buttons are looked up in OnActivityCreated, after OnCreateView has inflated the layout. Each
 * action reports Result.Ok with an empty Intent to the target fragment and then dismisses the
 * dialog, so the caller must set a target fragment first.
 */
using System;
using Android.OS;
using Android.Views;
using Android.App;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Framework.Translation;
using Android.Widget;
using Nordator.Mobile.Components;
using Android.Content;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	public class PositionOptionsFragment : DialogFragment
	{
		Position _position;
		Project _project;

		Button btnPositionCopy;
		Button btnPositionRaiseQty;
		Button btnPositionDelete;

		public PositionOptionsFragment(Position position, Project project)
		{
			_position = position;
			_project = project;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,Bundle savedInstanceState)
		{
			Dialog.SetTitle(GlobalTranslation.Instance.Tx("Optionen", 500, 486));
			View view = inflater.Inflate(Resource.Layout.PositionOptionsFragment,container,false);
			return view;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			btnPositionCopy = this.View.FindViewById<Button>(Resource.Id.btnPositionCopy);
			btnPositionRaiseQty = this.View.FindViewById<Button>(Resource.Id.btnPositionRaiseQty);
			btnPositionDelete = this.View.FindViewById<Button>(Resource.Id.btnPositionDelete);

			btnPositionCopy.Click += ((s,e) => {
				// The copy's number is the source's PosNo plus a space and the translated copy
				// suffix.
				Position newPosition = _position.Clone(_position.PosNo+" "+GlobalTranslation.Instance.Tx("Kopie", 500, 487),_project);
				// TemplateGuid points back to the source position, while the copy gets its own new
				// LosGUID below.
				newPosition.TemplateGuid = _position.GUID;
				newPosition.PositionState = PositionState.Measurement;
				newPosition.Description = "";
				newPosition.IsNewCreated = true;
				newPosition.CreateTime = DateTime.Now.ToString();
				newPosition.LosGUID = GUIDGenerator.GetNewGUID();
				_project.Positions.Save();
				
				Intent result = new Intent();
				TargetFragment.OnActivityResult(TargetRequestCode,Result.Ok,result);
				Dialog.Dismiss();
			});

			btnPositionRaiseQty.Click += ((s,e) => {
				// Raises the quantity by generating exactly one new instance.
				_position.Instances.GenerateNewInstances(1);

				Intent result = new Intent();
				TargetFragment.OnActivityResult(TargetRequestCode,Result.Ok,result);
				Dialog.Dismiss();
			});

			btnPositionDelete.Click += ((s, e) => {
				// The position is removed by the index it currently has in the project's list.
				_project.Positions.DeleteEntry(_project.Positions.IndexOf(_position));

				Intent result = new Intent();
				TargetFragment.OnActivityResult(TargetRequestCode,Result.Ok,result);
				Dialog.Dismiss();
			});
		}
	}
}
