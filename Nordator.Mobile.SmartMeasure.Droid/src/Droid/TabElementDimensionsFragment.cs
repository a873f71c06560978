/*
 * Shows the drawing of the selected position with one dimension arrow per coordinate of the
 * current view, lets the user edit each dimension, and keeps each orientation's full (total)
 * dimension consistent with its parts. OnCreate looks up the project, position and instance from
 * the IDs held in ProjectsProvider. OnActivityCreated posts RefreshPositionDrawing, which scales
 * the image and calls AddArrows to build arrows, "Auto" toggles and edit handlers. Every edit goes
 * through SetValueAndAutoCalc, which recalculates full or auto parts, warns past the change
 * threshold and updates the summary text. The static layouts and bestScale are shared with the
 * nested gesture listeners that pan, zoom and reset the drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Droid;
using Nordator.Framework.Translation;
using Color = Android.Graphics.Color;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// Implements View.IOnTouchListener so that touches on framePositionDim reach both gesture
	/// detectors through OnTouch.
	/// </summary>
	public class TabElementDimensionsFragment : Fragment, View.IOnTouchListener
	{
		// members
		private Activity _activity;
		private Project _project;
		private Position _position;
		private Instance _instance;
		/// <summary>
		/// Static so the nested listener classes, which hold no fragment reference, can move and
		/// scale it; it is the parent of the arrows and switches, and redraws keep only its
		/// ImageView children.
		/// </summary>
		private static FrameLayout layoutPositionDim;
		private static FrameLayout framePositionDim;
		private ImageView imagePositionDim;
		/// <summary>
		/// Read once when the fragment object is built, so it decides inch or millimetre editing
		/// for this instance's lifetime.
		/// </summary>
		private bool _isInch = SettingsProvider.Instance.MeasureUnit == "inch";

		// multi touch scaling
		private ScaleGestureDetector SGD;
		private GestureDetector GD;

		/// <summary>
		/// Kept as a fraction of the default value, not as the percent stored in settings.
		/// </summary>
		private float _dimensionChangeThreshold;

		/// <summary>
		/// Pixels per drawing unit, used by AddArrows to place every arrow; static, so its value is
		/// shared across fragment instances.
		/// </summary>
		protected static float bestScale;
		/// <summary>
		/// Offsets added to every arrow's X and Y in AddArrows after placement.
		/// </summary>
		private int addX;
		private int addY;

		//Fragment function from the lifecycle
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			_activity = Activity;

			var projID = ProjectsProvider.Instance.ProjID;
			var posID = ProjectsProvider.Instance.PosID;
			var instID = ProjectsProvider.Instance.InstID;
			// Takes the first project with the matching ID; ToList()[0] throws if none matches, so
			// the provider's IDs must name existing records.
			_project = ProjectsProvider.Instance.projects.Where(x => x.ID == projID).ToList()[0];
			_position = ProjectsProvider.Instance.LoadPositionAndInstance(projID, posID, instID);
			// Same first-match lookup for the instance inside the loaded position; a missing
			// instance throws here.
			_instance = _position.Instances.Where(x => x.ID == instID).ToList()[0];

			SetHasOptionsMenu(true);
			// Converts the percent setting to a fraction, e.g. 10 becomes 0.1.
			this._dimensionChangeThreshold = SettingsProvider.Instance.DimensionChangeThreshold * 0.01f;
			// Both detectors are fed from OnTouch, and their listeners act on the static
			// layoutPositionDim.
			SGD = new ScaleGestureDetector(Activity, new ScaleListener());
			GD = new GestureDetector(Activity, new GestureListener());
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			return inflater.Inflate(Resource.Layout.TabElementDimensionsFragment, container, false);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			// Reset because the static field may still hold the scale of an earlier fragment
			// instance.
			bestScale = 1f;

			layoutPositionDim = View.FindViewById<FrameLayout>(Resource.Id.layoutPositionDim);
			framePositionDim = View.FindViewById<FrameLayout>(Resource.Id.framePositionDim);
			imagePositionDim = View.FindViewById<ImageView>(Resource.Id.imagePositionDim);

			// Starts collapsed; RefreshPositionDrawing animates it back to 1, so the drawing grows
			// into view once laid out.
			layoutPositionDim.ScaleX = 0;
			layoutPositionDim.ScaleY = 0;

			// Post defers the drawing until after layout, so Width and Height, used for pivot and
			// available size, are not still zero.
			layoutPositionDim.Post(() =>
				{
					RefreshPositionDrawing();
				});
			framePositionDim.SetOnTouchListener(this);
		}

		private void RefreshPositionDrawing()
		{
			// remove all existing items
			for (int i = layoutPositionDim.ChildCount - 1; i >= 0; i--)
			{
				var view = layoutPositionDim.GetChildAt(i);
				// The loop runs backwards so removing a child does not shift the children not yet
				// visited; only the ImageView survives, while arrows and switches go.
				if (!(view is ImageView))
				{
					layoutPositionDim.RemoveViewAt(i);

				}
			}

			// The image variant depends on the DisplayProfileColours setting.
			string imagePath = _position.GetImageFile(SettingsProvider.Instance.DisplayProfileColours);

			// A centred pivot makes the later scale animations grow and shrink around the middle.
			layoutPositionDim.PivotX = layoutPositionDim.Width / 2;
			layoutPositionDim.PivotY = layoutPositionDim.Height / 2;

			int padding = DeviceInfoProvider.DpToPxInt(96);

			// Example: a 1080 x 1500 px layout with 96 dp padding at density 2 (192 px) gives 1080
			// - 192 = 888 px.
			int availSize = Math.Min(layoutPositionDim.Width, layoutPositionDim.Height) - padding;

			float maxSize = Math.Max(_position.ImageWidth, _position.ImageHeight);

			// place image file
			if (File.Exists(imagePath))
			{
				// Continuing the example, a 2000 x 1000 drawing gives 888 / 2000 * 0.85 = 0.3774;
				// without the file, bestScale keeps its previous value.
				bestScale = (availSize / maxSize) * 0.85f;

				Android.Graphics.Bitmap bitmap = ImageTool.DecodeFile(imagePath);
				imagePositionDim.SetImageBitmap(bitmap);

				imagePositionDim.LayoutParameters.Width = (int)(bitmap.Width * bestScale) - padding;
				imagePositionDim.LayoutParameters.Height = (int)(bitmap.Height * bestScale) - padding;
				Android.Views.ViewGroup.LayoutParams lp = imagePositionDim.LayoutParameters;
				// The final size is the scaled bitmap plus padding, e.g. 2000 px * 0.3774 + 192 =
				// 946 px; assigning lp back requests a new layout.
				lp.Width = (int)(bitmap.Width * bestScale) + padding;
				lp.Height = (int)(bitmap.Height * bestScale) + padding;
				imagePositionDim.LayoutParameters = lp;

				// Arrows are drawn only when the image exists, since their positions depend on the
				// bestScale set in this branch.
				AddArrows();
			}

			// Brings the layout back to full size from the collapsed state of OnActivityCreated;
			// on later redraws it may already be 1.
			layoutPositionDim.Animate().ScaleX(1);
			layoutPositionDim.Animate().ScaleY(1);
		}

		/// <summary>
		/// Reveals only the switches whose rotation matches the edited dimension's orientation, 0
		/// for orientation 1 and 90 otherwise, as AddArrows sets them; switches are found by "Auto"
		/// text and an ID of coordinate ID plus 4000.
		/// </summary>
		private void ShowAutoSwitch(int orientation)
		{
			//count dimensions of current  view
			if (_instance.PositionDimensions.Where(x => x.InsideView == _position.InsideView).ToList().Count > 2)
			{
				for (int i = 0; i < layoutPositionDim.ChildCount; i++)
				{
					var view = layoutPositionDim.GetChildAt(i);
					if (view is TextView)
					{
						if ((view as TextView).Text == "Auto")
						{
							if (view.Id >= 4000)
							{
								if (orientation == 1)
								{
									if (view.Rotation == 0)
									{
										view.Visibility = ViewStates.Visible;
									}
									else
									{
										view.Visibility = ViewStates.Gone;
									}
								}
								else
								{
									if (view.Rotation == 90)
									{
										view.Visibility = ViewStates.Visible;
									}
									else
									{
										view.Visibility = ViewStates.Gone;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches by text alone, so every "Auto" view is hidden regardless of orientation.
		/// </summary>
		private void HideAutoSwitch()
		{
			for (int i = 0; i < layoutPositionDim.ChildCount; i++)
			{
				var view = layoutPositionDim.GetChildAt(i);
				if (view is TextView)
				{
					if ((view as TextView).Text == "Auto")
					{
						view.Visibility = ViewStates.Gone;
					}
				}
			}
		}

		/// <summary>
		/// View IDs derive from the coordinate ID: +1000 arrow, +2000 dimension text, +3000
		/// comment, +4000 switch, so they stay distinct only while coordinate IDs are below 1000.
		/// </summary>
		private void AddArrows()
		{


			foreach (DimensionCoordinate item in _position.DimensionCoordinates.Where(x => x.InsideView == _position.InsideView))
			{
				// Throws if the instance has no dimension for this coordinate, unlike the guarded
				// lookup further down.
				PositionDimension itemInst = _instance.PositionDimensions.Where(x => x.CoordinateID == item.ID).ToList()[0];
				//Create an arrows out of item coordinates
				WSArrowView arrow = new WSArrowView(_activity, item.Orientation == 1 ? Orientation.Horizontal : Orientation.Vertical, !_isInch)
				{
					Id = item.ID + 1000
				};

				// Orientation 1 gives a horizontal arrow below the drawing; any other value gives
				// a vertical arrow on its right.
				if (item.Orientation == 1)
				{
					// The outside view is mirrored, so X is measured from the right edge: width
					// 2000, X0 200, X1 800, scale 0.5 gives 100 inside but 1000 - 400 = 600
					// outside.
					if (_position.InsideView)
					{
						arrow.X = Convert.ToInt32(Math.Min(item.X0, item.X1) * bestScale);
					}
					else
					{
						arrow.X = Convert.ToInt32(_position.ImageWidth * bestScale) - Convert.ToInt32(Math.Max(item.X0, item.X1) * bestScale);
					}
					// Full dimensions sit further out (74 dp below, or 58 dp right) than parts (26
					// dp and 10 dp), so total and part lines don't overlap.
					if (item.Full)
					{
						arrow.Y = Convert.ToInt32(_position.ImageHeight * bestScale) + DeviceInfoProvider.DpToPxInt(74);
					}
					else
					{
						arrow.Y = Convert.ToInt32(_position.ImageHeight * bestScale) + DeviceInfoProvider.DpToPxInt(26);
					}
					// Abs makes the length independent of which endpoint comes first.
					arrow.length = Convert.ToInt32(Math.Abs(item.X1 - item.X0) * bestScale);
				}
				else
				{
					arrow.Y = Convert.ToInt32(Math.Min(item.Y0, item.Y1) * bestScale);
					if (item.Full)
					{
						arrow.X = Convert.ToInt32(_position.ImageWidth * bestScale) + DeviceInfoProvider.DpToPxInt(58);
					}
					else
					{
						arrow.X = Convert.ToInt32(_position.ImageWidth * bestScale) + DeviceInfoProvider.DpToPxInt(10);
					}
					arrow.length = Convert.ToInt32(Math.Abs(item.Y1 - item.Y0) * bestScale);
				}
				arrow.X += addX;
				arrow.Y += addY;
				arrow.dimText.Id = item.ID + 2000;
				arrow.comText.Id = item.ID + 3000;
				// Hidden until its dimension text gains focus and ShowAutoSwitch reveals it.
				TextView autoSwitch = new TextView(_activity)
				{
					Id = item.ID + 4000,
					Gravity = GravityFlags.Center,
					Visibility = ViewStates.Gone
				};

				autoSwitch.Text = "Auto";

				autoSwitch.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
				// Colours mirror IsAutoCalced: light green with black text when on, light gray
				// with gray text when off.
				if (itemInst.IsAutoCalced)
				{
					autoSwitch.SetBackgroundColor(Color.LightGreen);
					autoSwitch.SetTextColor(Android.Graphics.Color.Black);
				}
				else
				{
					autoSwitch.SetBackgroundColor(Color.LightGray);
					autoSwitch.SetTextColor(Android.Graphics.Color.Gray);

				}

				autoSwitch.Clickable = true;
				// Flips IsAutoCalced on the model object and recolours; no recalculation runs
				// here, and the "(Auto)" label changes only on the next redraw.
				autoSwitch.Click += (object send, EventArgs e) =>
					{
						if (itemInst.IsAutoCalced == true)
						{
							autoSwitch.SetBackgroundColor(Color.LightGray);
							autoSwitch.SetTextColor(Android.Graphics.Color.Gray);
							itemInst.IsAutoCalced = false;
						}
						else
						{
							autoSwitch.SetBackgroundColor(Color.LightGreen);
							autoSwitch.SetTextColor(Android.Graphics.Color.Black);
							itemInst.IsAutoCalced = true;
						}
					};


				arrow.comText.Enabled = false;
				layoutPositionDim.Focusable = true;
				layoutPositionDim.FocusableInTouchMode = true;
				// AdjustNothing stops the window resizing for the keyboard; the FocusChange
				// handler below moves the drawing itself instead.
				_activity.Window.SetSoftInputMode(SoftInput.AdjustNothing);
				FrameLayout.LayoutParams switchParams = new FrameLayout.LayoutParams(DeviceInfoProvider.DpToPxInt(50), DeviceInfoProvider.DpToPxInt(32));

				string valueToShow;
				try
				{
					// If no dimension matches, indexing throws and the catch shows the coordinate
					// default without writing it to the model.
					valueToShow = _instance.PositionDimensions.Where(x => x.InsideView == item.InsideView && x.CoordinateID == item.ID).ToList()[0].Value;

					// An empty stored value is replaced by the default both on screen and in the
					// model.
					if (valueToShow == "")
					{
						valueToShow = item.DefaultValue;
						_instance.PositionDimensions.Where(x => x.InsideView == item.InsideView && x.CoordinateID == item.ID).ToList()[0].Value = item.DefaultValue;
					}
				}
				catch (Exception)
				{
					valueToShow = item.DefaultValue;
				}
				if (_isInch)
				{
					arrow.dimText.Text = Inch.MmToInch(Globalization.floatParse(valueToShow)).ToString();
				}
				else
				{
					// Millimetres are shown as whole numbers, cut at the first comma or dot:
					// "1234,7" becomes "1234", truncated rather than rounded.
					int dotPos = valueToShow.IndexOf(',');
					if (dotPos < 0)
					{
						dotPos = valueToShow.IndexOf('.');
					}
					if (dotPos >= 0)
					{
						valueToShow = valueToShow.Substring(0, dotPos);
					}
					arrow.dimText.Text = Globalization.floatParse(valueToShow).ToString();
				}
				if (itemInst.IsAutoCalced)
				{
					arrow.comText.Text = GlobalTranslation.Instance.Tx("(Auto)", 500, 506);
				}
				else
				{
					arrow.comText.Text = "";
				}
				layoutPositionDim.AddView(arrow);
				// The switch sits at the arrow's start, turned like the arrow, as ShowAutoSwitch expects.
				autoSwitch.X = arrow.X;
				autoSwitch.Y = arrow.Y;
				autoSwitch.Rotation = item.Orientation == 1 ? 0 : 90;
				layoutPositionDim.AddView(autoSwitch, switchParams);
				// In inch mode a tap opens InchEditFragment with the millimetre value, the
				// coordinate ID and whether the text is empty; the result returns to
				// OnActivityResult as request 20.
				if (_isInch)
				{
					

					arrow.dimText.Click += (snd, evt) =>
					{
						InchEditFragment dlg = new InchEditFragment(
							Globalization.floatParse(valueToShow), item.ID.ToString(), 
							arrow.dimText.Text == "");
						dlg.SetTargetFragment(this, 20);

						dlg.ShowsDialog = true;
						dlg.Show(FragmentManager, "Set value in Inch");
					};
				}
				else
				{
					// While true, the first keystroke that adds text replaces the whole content
					// with the character at the new text's last position, so typing starts a fresh
					// number.
					bool beginEdit = true;
						arrow.dimText.FocusChange += (sender, e) =>
					{
						layoutPositionDim.PivotX = layoutPositionDim.Width / 2;
						layoutPositionDim.PivotY = layoutPositionDim.Height / 2;

						layoutPositionDim.Animate().ScaleX(1);
						layoutPositionDim.Animate().ScaleY(1);

						if (item.Orientation == 1)
						{
							layoutPositionDim.Animate().Rotation(0);
							layoutPositionDim.Animate().TranslationY(-(layoutPositionDim.Height / 2 + imagePositionDim.Height / 2) + DeviceInfoProvider.DpToPx(120));
							layoutPositionDim.Animate().TranslationX(0);
						}
						else
						{
							layoutPositionDim.Animate().Rotation(-90);
							layoutPositionDim.Animate().TranslationY(-(layoutPositionDim.Height / 2 - imagePositionDim.Width / 2));
							layoutPositionDim.Animate().TranslationX(0);
						}

						layoutPositionDim.Animate().ScaleX(1);
						layoutPositionDim.Animate().ScaleY(1);
						(sender as EditText).Post(() =>
							{
								(sender as EditText).SetSelection(arrow.dimText.Text.Length);
								// Re-arms replacement after the cursor moves to the end, so each
								// new focus starts a fresh entry.
								beginEdit = true;
							});
						ShowAutoSwitch(item.Orientation);
					};
					arrow.dimText.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
					{
						if (beginEdit)
						{
							if (e.AfterCount > e.BeforeCount)
							{

								char x = e.Text.ToString()[(sender as TextView).Text.Length - 1];
								(sender as TextView).Text = x.ToString();
		
								(sender as EditText).SetSelection(arrow.dimText.Text.Length);
							}
							beginEdit = false;
						}
					};

					arrow.dimText.EditorAction += (object sender, TextView.EditorActionEventArgs e) =>
					{

						 
						// The typed millimetre text goes straight to the model; when accepted, the
						// keyboard is hidden, focus moves to the layout, transforms reset and
						// everything is redrawn from the model.
						if (SetValueAndAutoCalc(item.ID, arrow.dimText.Text))
						{
							_project.HasChanges = true;
							EditText senderV = sender as EditText;
							InputMethodManager sysService = 
								(InputMethodManager)base.Activity.GetSystemService (Android.Content.Context.InputMethodService);

							sysService.HideSoftInputFromWindow (senderV.WindowToken, HideSoftInputFlags.None);
							layoutPositionDim.RequestFocus();
							layoutPositionDim.PivotX = layoutPositionDim.Width / 2;
							layoutPositionDim.PivotY = layoutPositionDim.Height / 2;
							layoutPositionDim.Animate().TranslationX(0);
							layoutPositionDim.Animate().TranslationY(0);
							layoutPositionDim.Animate().ScaleX(1);
							layoutPositionDim.Animate().ScaleY(1);
							layoutPositionDim.Animate().Rotation(0);
							HideAutoSwitch(); 
							RefreshPositionDrawing();
						}
						else
						{
							// On refusal the keyboard stays open and the model keeps its previous
							// value.
							Toast.MakeText(_activity, "Values are incorrect!", ToastLength.Long).Show();
						}
					};
				}
			}
		}

		private bool SetValueAndAutoCalc(int coordID, float valueToSet)
		{
			// Used for the inch dialog result; float.ToString follows the current culture's
			// decimal separator.
			return SetValueAndAutoCalc(coordID, valueToSet.ToString());
		}

		/// <summary>
		/// Writes the value, then balances dimensions of the same orientation in the current view:
		/// an auto full dimension becomes the sum of its parts, otherwise the full value minus
		/// fixed parts is shared equally among auto parts.
		/// </summary>
		private bool SetValueAndAutoCalc(int coordID, string valueToSet)
		{
			// A refused value is taken back, so the model keeps the last accepted one.
			PositionDimension edited = null;
			string oldValue = null;
			try
			{
				// A failed lookup is swallowed here, leaving edited and oldValue null.
				edited = _instance.PositionDimensions.Where(x => x.CoordinateID == coordID && x.InstanceID == this._instance.ID).ToList()[0];
				oldValue = edited.Value;
				edited.Value = valueToSet;
			}
			catch (Exception)
			{

			}

			// Throws if no dimension of this instance has the coordinate ID.
			int dimOrientation = _instance.PositionDimensions.Where(x => x.CoordinateID == coordID && x.InstanceID == this._instance.ID).ToList()[0].Orientation;
			// Lazily evaluated, so each later Where sees the values written during this call.
			IEnumerable<PositionDimension> listOfDims = _instance.PositionDimensions.Where(x => x.InsideView == _position.InsideView && x.Orientation == dimOrientation);
			// Get total dim
			PositionDimension currDim = listOfDims.Where(x => x.Full == true).ToList()[0];
			// Calculation condition
			if (currDim.IsAutoCalced == true)
			{
				// With the full and any part both automatic there are two unknowns, so the edit is
				// refused.
				if (listOfDims.Where(x => x.IsAutoCalced == true && x.Full == false).ToList().Count != 0)
				{
					edited.Value = oldValue;
					return false;
				}
				else //Autocalc is posible
				{
					// Example: parts 600 and 400 make the full dimension 1000.
					float val = 0;
					foreach (PositionDimension dim in listOfDims.Where(x => x.Full == false))
					{
						val += Globalization.floatParse(dim.Value);
					}
					currDim.Value = val.ToString();
				}
			}
			else
			{
				if (listOfDims.ToList().Count > 1) // if current dimensions is not the only one in position (example: nothing to calc for circles)
				{
					// Example: full 1000, fixed parts 300 and 200, two auto parts: calc 500, each
					// auto part 250.
					int autoCount = listOfDims.Where(x => x.Full == false && x.IsAutoCalced == true).ToList().Count;
					float calc = Globalization.floatParse(currDim.Value);
					foreach (PositionDimension dim in listOfDims.Where(x => x.Full == false && x.IsAutoCalced == false))
					{
						calc -= Globalization.floatParse(dim.Value);
					}
					// With no auto part to absorb it, any remainder means the fixed parts don't
					// add up to the total.
					if (autoCount == 0 && calc != 0)
					{
						edited.Value = oldValue;
						return false;
					}
					// Allows fixed parts to exceed the total by at most 0.5 before refusing.
					if (calc < (-0.5))
					{
						edited.Value = oldValue;
						return false;
					}
					foreach (PositionDimension dim in listOfDims.Where(x => x.Full == false && x.IsAutoCalced == true))
					{
						// A share like 1000 / 3 keeps its float digits; it is not rounded.
						dim.Value = (calc / autoCount).ToString();
					}
				}

			}
			// Setting infot to the total dimension text
			TextView tw = Activity.FindViewById<TextView>(Resource.Id.textViewPositions);
			// Both full dimensions, orientations 1 and 2, of the instance's InsideView must exist,
			// or indexing throws.
			string x1 = _instance.PositionDimensions.Where(x => x.InstanceID == _instance.ID && x.Full == true
				&& x.InsideView == _instance.InsideView && x.Orientation == 1).ToList()[0].Value;
			string y1 = _instance.PositionDimensions.Where(x => x.InstanceID == _instance.ID && x.Full == true
				&& x.InsideView == _instance.InsideView && x.Orientation == 2).ToList()[0].Value;
			//check if changes over threshold
			string defaultX1 = _instance.PositionDimensions.Where(x => x.InstanceID == _instance.ID && x.Full == true
				&& x.InsideView == _instance.InsideView && x.Orientation == 1).ToList()[0].DefaultValue;
			string defaultY1 = _instance.PositionDimensions.Where(x => x.InstanceID == _instance.ID && x.Full == true
				&& x.InsideView == _instance.InsideView && x.Orientation == 2).ToList()[0].DefaultValue;

			// The threshold check applies only when the edited dimension is itself the full one.
			PositionDimension tmpPosDim = _instance.PositionDimensions.Where(x => x.CoordinateID == coordID &&
				x.InstanceID == _instance.ID).ToList()[0];
			if (tmpPosDim.Full == true)
			{
				float tmpPosDimValue = Globalization.floatParse(tmpPosDim.Value);
				float tmpPosDimValueDefault = Globalization.floatParse(tmpPosDim.DefaultValue);
				float dim_difference = Math.Abs(tmpPosDimValue - tmpPosDimValueDefault);
				// The allowed deviation is a fraction of the default, as the message's percentage
				// is, e.g. threshold setting 10 gives 0.1, so a default of 1000 may change by 100.
				float max_threshold = tmpPosDimValueDefault * _dimensionChangeThreshold;
				// Message percent is the excess over the threshold: default 1000, threshold 0.1,
				// new 1150 gives 150 / 10 - 10 = 5.00; the warning doesn't refuse the value.
				if (dim_difference > max_threshold)
				{
					//Create warning dialog
					AlertDialog valueDifferDialog = new AlertDialog.Builder(Activity).
						SetTitle(GlobalTranslation.Instance.Tx("Maßänderung", 500, 596)).
						SetMessage(GlobalTranslation.Instance.Tx("Maßänderungsschwelle wurde um #1% überschritten", 500, 597, (dim_difference / (tmpPosDimValueDefault / 100) - _dimensionChangeThreshold * 100).ToString("0.00"))).
						SetNeutralButton(GlobalTranslation.Instance.Tx("OK", 500, 598), delegate { }).
						Create();
					valueDifferDialog.Show();
				}
			}
				

			// The summary reads width x height, converted to inches when the measure unit setting
			// is "inch".
			tw.Text = GlobalTranslation.Instance.Tx("Maße", 500, 507) + ": ";
			if (SettingsProvider.Instance.MeasureUnit == "inch")
			{
				tw.Text += Inch.MmToInch(Globalization.floatParse(x1)).ToString() + " x " +
					Inch.MmToInch(Globalization.floatParse(y1)).ToString();
			}
			else
			{
				tw.Text += x1 + " x " + y1;
			}
				
			(_activity as MainActivity).RefreshPositionsList();
			return true;
		}

		public override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// Request code 20 is the one given to InchEditFragment in AddArrows.
			if (requestCode == 20)
			{
				// A missing "isNull" extra counts as true, clearing the dimension to an empty
				// string.
				if (data.GetBooleanExtra("isNull", true))
				{
					SetValueAndAutoCalc(int.Parse(data.GetStringExtra("fieldID")), "");
				}
				else
				{
					SetValueAndAutoCalc(int.Parse(data.GetStringExtra("fieldID")), data.GetFloatExtra("floatValueInMm", 0));

				}
				// Arrows are rebuilt whatever SetValueAndAutoCalc returned, so a refused value
				// shows the restored model value.
				RemoveArrowsFromCurrentView();
				AddArrows();
			}
		}

		/// <summary>
		/// Removes arrows and switches without rescaling or moving the image, unlike
		/// RefreshPositionDrawing.
		/// </summary>
		private static void RemoveArrowsFromCurrentView()
		{
			for (int i = layoutPositionDim.ChildCount - 1; i >= 0; i--)
			{
				if (!(layoutPositionDim.GetChildAt(i) is ImageView))
				{
					layoutPositionDim.RemoveViewAt(i);
				}
			}
		}

		public override void OnDestroyView()
		{
			// Hides the keyboard while the view still exists, since a dimension field may still
			// hold focus.
			var sysService = (InputMethodManager)base.Activity.GetSystemService(Android.Content.Context.InputMethodService);

			sysService.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
			base.OnDestroyView();
		}

		public override void OnDestroy()
		{
			// The static layout references are cleared with the instance ones, so they do not
			// outlive the fragment.
			_activity = null;
			_project = null;
			_position = null;
			_instance = null;
			layoutPositionDim = null;
			framePositionDim = null;
			SGD = null;
			GD = null;
			base.OnDestroy();
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.ElementDimensions, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menu_info:
					// Show info dialog
					ArticlesInfoFragment dlg = new ArticlesInfoFragment();

					dlg.ShowsDialog = true;
					dlg.Show(FragmentManager, "Info");
					break;
				case Resource.Id.menu_delete:
					// Reset dimensions to their defaults
					AlertDialog resetDialog = new AlertDialog.Builder(Activity).SetTitle(GlobalTranslation.Instance.Tx("Bestätigung", 500, 508)).
						SetMessage(GlobalTranslation.Instance.Tx("Soll das Element wirklich gelöscht werden?", 500, 509)).
						SetNegativeButton(GlobalTranslation.Instance.Tx("Nein", 500, 510), delegate { }).
						SetPositiveButton(GlobalTranslation.Instance.Tx("Ja", 500, 511),
							delegate
						{

							_project.HasChanges = true;
							// Resets every dimension of the instance, both views, taking the auto
							// flag from the matching coordinate's IsAutomaticFilled; a missing
							// coordinate throws.
							foreach (PositionDimension posDim in _instance.PositionDimensions)
							{
								posDim.Value = posDim.DefaultValue;
								posDim.IsAutoCalced = _position.DimensionCoordinates.Where(x => x.ID == posDim.CoordinateID).ToList()[0].IsAutomaticFilled;
							}
							RefreshPositionDrawing();
							// Saved after the redraw.
							_instance.PositionDimensions.Save();
							(Activity as MainActivity).RefreshPositionsList();
						}).
					Create();
					resetDialog.Show();
					break;
			}

			// Base is called for every item, handled ones included.
			return base.OnOptionsItemSelected(item);
		}

		public bool OnTouch(View v, MotionEvent e)
		{
			SGD.OnTouchEvent(e);
			GD.OnTouchEvent(e);
			// Returning true claims the whole gesture, so both detectors receive every following
			// event.
			return true;
		}

		/// <summary>
		/// Double tap resets pan and zoom but not rotation; scroll pans by the finger movement.
		/// </summary>
		private class GestureListener : GestureDetector.SimpleOnGestureListener
		{
			public override bool OnDoubleTap(MotionEvent e)
			{
				layoutPositionDim.Animate().TranslationX(0);
				layoutPositionDim.Animate().TranslationY(0);
				layoutPositionDim.Animate().ScaleX(1);
				layoutPositionDim.Animate().ScaleY(1);
				return base.OnDoubleTap(e);
			}

			public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
			{
				// distanceX is previous minus current position, so dragging right gives a negative
				// value and translation grows.
				layoutPositionDim.TranslationX -= distanceX;
				layoutPositionDim.TranslationY -= distanceY;
				return base.OnScroll(e1, e2, distanceX, distanceY);
			}
		}

		private class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
		{
			/// <summary>
			/// Each event's factor multiplies the current scale, so successive events compound with
			/// no upper or lower bound.
			/// </summary>
			public override bool OnScale(ScaleGestureDetector detector)
			{
				float scale = detector.ScaleFactor;

				layoutPositionDim.ScaleX *= scale;
				layoutPositionDim.ScaleY *= scale;

				return true;
			}
		}
	}
}
