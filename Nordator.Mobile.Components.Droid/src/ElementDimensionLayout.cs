/*
 * A FrameLayout that shows a drawing bitmap scaled to fit its parent and overlays one editable
 * dimension arrow per DimensionCoordinate, with horizontal arrows below the drawing and vertical
 * ones to its right. The Props constructor runs in a fixed order: Initialize reads the display
 * metrics, SetScale decodes the bitmap and computes the scale ratio, and ArrowFactory then places
 * the arrows using that ratio. Arrow texts come from the Instance's PositionDimensions, matched by
 * coordinate ID, and are shown in millimetres or inches. When an arrow's field is confirmed with
 * Done, Validate reconciles the parts of that orientation with their total, SaveArrows writes them
 * back and ElementDimensionChanged is raised. refreshArrows reloads the texts from the instance.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Nordator.Mobile.SmartMeasure.Data;
using System.Linq;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Framework.Translation;
using Android.App;

namespace Nordator.Mobile.Components.Droid
{
    public class ElementDimensionLayout : FrameLayout
    {
        /// <summary>
        /// Source and target of the dimension values; each arrow is linked to the PositionDimension
        /// whose CoordinateID equals the arrow's Id.
        /// </summary>
        private Instance _instance;
        /// <summary>
        /// When true, stored millimetre values are shown converted to inches, and the arrows are
        /// told to use the imperial unit.
        /// </summary>
        private bool _isInch;
        private View parent;
        /// <summary>
        /// Coordinates in drawing pixels; Orientation 1 is horizontal and any other value is
        /// vertical, while Full marks the total of that orientation.
        /// </summary>
        private List<DimensionCoordinate> _dimensionCoordinates;

        /// <summary>
        /// Fraction of the full dimension's start value that may change before Validate shows the
        /// threshold dialog.
        /// </summary>
        private float mas;

        /// <summary>
        /// Filled by Initialize; dp() depends on it, so Initialize must run before any dp call.
        /// </summary>
        private DisplayMetrics displayMetrics = new DisplayMetrics();
        private ImageView image;

        /// <summary>
        /// Carries all inputs of the main constructor; parent must already have its size, because
        /// its Width and Height are read once.
        /// </summary>
        public class Props
        {
            public Props()
            {
                
            }
            public View parent { get; set; }
            public string filename { get; set; }
            public List<DimensionCoordinate> dimCoords { get; set; }
            public Instance instance { get; set; }
            public bool isInch { get; set; }

            public float mas { get; set; }
        }

        public ElementDimensionLayout(Context context, Props props)
            : base(context)
        {
            this.parent = props.parent;
            _instance = props.instance;
            _isInch = props.isInch;
            this.parentWidth = props.parent.Width;
            this.parentHeight = props.parent.Height;
            mas = props.mas;
            // Order matters: SetScale needs the metrics from Initialize, and ArrowFactory needs
            // both the ratio from SetScale and the coordinates assigned just before it.
            Initialize();
            SetScale(props.filename);
            _dimensionCoordinates = props.dimCoords;
            ArrowFactory();
        }

        public ElementDimensionLayout(Context context)
            : base(context)
        {
            Initialize();
        }

        public ElementDimensionLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public ElementDimensionLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            ((Android.App.Activity)Context).WindowManager.DefaultDisplay.GetMetrics(this.displayMetrics);
            // Provisional size of the parent minus 40dp; SetScale replaces it once the bitmap size
            // is known.
            this.LayoutParameters = new FrameLayout.LayoutParams(this.parentWidth - this.dp(40), this.parentHeight - this.dp(40));
            this.image = new ImageView(this.Context);
            this.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }

        /// <summary>
        /// Converts density-independent pixels to pixels, truncating; for example, 40dp at density
        /// 2.0 gives 80.
        /// </summary>
        private int dp(int value)
        {
            return (int)(value * this.displayMetrics.Density);
        }

        private void SetScale(string filename)
        {
            Bitmap bm = ImageTool.DecodeFile(filename);
            // The parent fields shrink by 40dp and then by 80dp more, so the drawing gets the
            // parent size minus 120dp, while the layout keeps an 80dp band right of and below the
            // top-left image for the arrows.
            this.parentWidth -= this.dp(40);
            this.parentHeight -= this.dp(40);
            this.LayoutParameters = new FrameLayout.LayoutParams(parentWidth, parentHeight);

            parentWidth -= dp(80);
            parentHeight -= dp(80);

            this.drawingWidth = bm.Width;
            this.drawingHeight = bm.Height;

            // Fits the bitmap inside the drawing area while keeping its aspect ratio: with an
            // 800x600 area and a 400x400 bitmap, 1.0 < 1.33, so height limits and ratio = 600/400
            // = 1.5, giving a 600x600 image.
            float startDimRatio = (float)parentWidth / (float)parentHeight;
            float drawingDimRatio = (float)drawingWidth / (float)drawingHeight;
            this.ratio = 1;
            if (drawingDimRatio < startDimRatio)
            {
                this.ratio = (float)this.parentHeight / (float)this.drawingHeight;
            }
            else
            {
                this.ratio = (float)this.parentWidth / (float)this.drawingWidth;
            }

            // The layout is the scaled drawing plus 80dp and is centred in the parent.
            this.LayoutParameters.Width = Convert.ToInt32(this.drawingWidth * this.ratio) + dp(80);
            this.LayoutParameters.Height = Convert.ToInt32(this.drawingHeight * this.ratio) + dp(80);
            ((FrameLayout.LayoutParams)this.LayoutParameters).Gravity = GravityFlags.Center;


            this.image.LayoutParameters = new FrameLayout.LayoutParams(Convert.ToInt32(this.drawingWidth * this.ratio), Convert.ToInt32(this.drawingHeight * this.ratio));

            this.image.SetImageBitmap(bm);
            // Focusable in touch mode so that RequestFocus in the Done handler can pull focus off
            // the text field.
            this.image.Focusable = true;
            this.image.FocusableInTouchMode = true;
            this.AddView(this.image);
        }

        /// <summary>
        /// Filled by ArrowFactory and split by orientation; SaveArrows, Validate and
        /// ShowAutoSwitches each pick one list by orientation.
        /// </summary>
        public List<WSArrowView> arrowsH { get; set; }
        public List<WSArrowView> arrowsV { get; set; }

        /// <summary>
        /// Creates one arrow per coordinate, positions it in scaled drawing pixels, fills it from
        /// the matching PositionDimension and wires its text, focus, Done and switch handlers.
        /// </summary>
        private void ArrowFactory()
        {
            this.arrowsH = new List<WSArrowView>();
            this.arrowsV = new List<WSArrowView>();
            foreach (DimensionCoordinate item in this._dimensionCoordinates)
            {
                WSArrowView arrow;
                // The first PositionDimension whose CoordinateID equals the coordinate's ID
                // supplies the shown value and the auto flag.
                PositionDimension dimension = _instance.PositionDimensions.Where(x => x.CoordinateID == item.ID).ToList().FirstOrDefault();
                if (item.Orientation == 1)
                {
                    arrow = new WSArrowView(base.Context, Android.Widget.Orientation.Horizontal, !_isInch)
                        {
                            Id = item.ID,

                        };

                    // Horizontal arrows span the scaled X range; parts sit 20dp below the drawing
                    // and the Full total sits 60dp below it, inside the 80dp band.
                    arrow.length = (int)(Math.Abs(item.X0 - item.X1) * this.ratio);
                    arrow.X = (int)(Math.Min(item.X0, item.X1) * this.ratio);
                    arrow.Y = item.Full ? (int)(this.drawingHeight * this.ratio)+this.dp(60) : (int)(this.drawingHeight * this.ratio) + this.dp(20);
                    arrow.isSum = item.Full ;
                    this.arrowsH.Add(arrow);
                }
                else
                {
                    arrow = new WSArrowView(base.Context, Android.Widget.Orientation.Vertical, !_isInch)
                        {
                            Id = item.ID,

                        };
                    // Vertical arrows mirror this, placed to the right of the drawing.
                    arrow.length = (int)(Math.Abs(item.Y0 - item.Y1) * this.ratio);
                    arrow.X = item.Full ? (int)(this.drawingWidth * this.ratio) + this.dp(60) : (int)(this.drawingWidth * this.ratio) + this.dp(20);
                    arrow.Y = (int)(Math.Min(item.Y0, item.Y1) * this.ratio);
                    arrow.isSum = item.Full;

                    this.arrowsV.Add(arrow);
                }
                // Switches stay hidden until a field of this orientation gains focus.
                arrow.ShowAutoSwitch = false;

                arrow.imperialUnit = _isInch;
                arrow.AutoValue = dimension.IsAutoCalced;
                arrow.dimText.Text = GetValueToShow(dimension.Value);
                if (dimension.IsAutoCalced)
                {
                    arrow.comText.Text = GlobalTranslation.Instance.Tx("(Auto)", 500, 506);
                }
                else
                {
                    arrow.comText.Text = string.Empty;
                }

                Android.Graphics.Paint paint = new Android.Graphics.Paint();
                // Width measured with a default Paint, not the text view's own paint, is handed to
                // the inner arrow.
                float stringWidth = paint.MeasureText(arrow.dimText.Text);
                // Setting dimText.Text anywhere, including in refreshArrows and Validate, fires
                // this handler and redraws the arrow with the new width.
                arrow.dimText.TextChanged += (sender, e) =>
                    {
                        stringWidth = paint.MeasureText(arrow.dimText.Text);
                        arrow.arrow.IsDimArrow = true;
                        arrow.arrow.StringWidth = stringWidth;
                        arrow.arrow.Redraw();
                    };

                arrow.dimText.FocusChange += (sender, e) =>
                    {
                        // On focus the whole layout is animated: horizontal edits keep rotation 0
                        // and shift up, while vertical edits rotate by 90 degrees so their arrows
                        // lie horizontally, then shift up.
                        if (e.HasFocus)
                        {
                            if (item.Orientation == 1)
                            {
                                this.Animate().Rotation(0f);
                                this.Animate().TranslationY(-this.drawingHeight * this.ratio  + ((this.parentHeight - dp(40) - this.drawingHeight * this.ratio)) / 2f);
                            }
                            else
                            {
                                this.Animate().Rotation(90f);
                                this.Animate().TranslationY(-(this.drawingWidth * this.ratio + ((this.parentHeight + dp(40) - this.drawingWidth * this.ratio)) / 2f));
                            }
                            // Auto switches are offered only when this orientation has more than
                            // one coordinate.
                            if (_dimensionCoordinates.Where(x => x.Orientation == item.Orientation).Count() > 1)
                            {
                                this.ShowAutoSwitches(true, item.Orientation);
                            }
                        }
                    };
                arrow.dimText.EditorAction += (sender, e) =>
                    {
                        if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                        {
                            // Validate writes nothing when it fails, so the fields stay as edited
                            // and only a toast is shown.
                            if (this.Validate(item.Orientation))
                            {
                                Android.Views.InputMethods.InputMethodManager inputManager = Context.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
                                inputManager.HideSoftInputFromWindow(arrow.dimText.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);

                                // Saves only the arrows of the edited orientation, then notifies
                                // listeners, hides the switches and undoes the rotation and shift
                                // from the focus handler.
                                this.SaveArrows(item.Orientation);
                                if(this.ElementDimensionChanged!=null)
                                {
                                    this.ElementDimensionChanged();
                                }
                                this.ShowAutoSwitches(false, item.Orientation);
                                this.Animate().Rotation(0f);
                                this.Animate().TranslationY(0f);

                                // Moving focus to the image takes it away from the text field.
                                image.RequestFocus();
                            }
                            else
                            {
                                Android.Widget.Toast.MakeText(Context, "Incorrect values",ToastLength.Long).Show();
                            }
                        }
                    };
                arrow.autoSwitch.Click += (sender, e) =>
                    {
                        // The switch only flips the arrow's flag; the flag reaches the instance
                        // when SaveArrows runs after a valid Done.
                        if (arrow.AutoValue)
                        {
                            arrow.AutoValue = false;

                        }
                        else
                        {
                            arrow.AutoValue = true;
                        }
                    };
                // Initial draw using the width of the starting text.
                arrow.arrow.IsDimArrow = true;
                arrow.arrow.StringWidth = stringWidth;
                arrow.arrow.Redraw();
                this.AddView(arrow);
            }
        }

        /// <summary>
        /// Reloads the text and auto state of every arrow from the instance; nothing is saved.
        /// </summary>
        public void refreshArrows()
        {
            this.refreshArrows(this.arrowsH);
            this.refreshArrows(this.arrowsV);
        }

        private void refreshArrows(List<WSArrowView> arrows)
        {
            foreach (WSArrowView arrow in arrows)
            {
                PositionDimension dimension = _instance.PositionDimensions.Where(x => x.CoordinateID == arrow.Id).ToList().FirstOrDefault();
                arrow.dimText.Text = GetValueToShow(dimension.Value);
                arrow.AutoValue = dimension.IsAutoCalced;
                arrow.comText.Text = dimension.IsAutoCalced ? GlobalTranslation.Instance.Tx("(Auto)", 500, 506) : string.Empty;

            }
        }

        /// <summary>
        /// After SetScale, parentWidth and parentHeight hold the drawing area, not the parent size;
        /// the focus animation uses them.
        /// </summary>
        public float ratio { get; set; }
        public int parentWidth { get; set; }
        public int parentHeight { get; set; }
        public int drawingWidth { get; internal set; }
        public int drawingHeight { get; internal set; }

        /// <summary>
        /// Raised after a valid Done, once the edited orientation has been saved.
        /// </summary>
        public event Action ElementDimensionChanged;

        private void SaveArrows(int orientation)
        {
            // Writes texts and auto flags back into the matching dimensions, then saves the
            // collection once.
            List<WSArrowView> arrows = orientation == 1 ? this.arrowsH : this.arrowsV;
            foreach (WSArrowView arrow in arrows)
            {
                PositionDimension dimension = this._instance.PositionDimensions.Where(x => x.CoordinateID == arrow.Id).ToList().FirstOrDefault();
                // The text is stored as shown, including any auto-calculated value Validate just
                // filled in.
                dimension.Value = arrow.dimText.Text;
                dimension.IsAutoCalced = arrow.AutoValue;
            }
             _instance.PositionDimensions.Save();
        }

        private void ShowAutoSwitches(bool show, int orientation)
        {
            foreach (WSArrowView arrow in orientation == 1 ? this.arrowsH : this.arrowsV)
            {
                arrow.ShowAutoSwitch = show;
            }
        }

        /// <summary>
        /// Turns a stored millimetre string into display text; inch mode parses it and converts it
        /// with Inch.MmToInch.
        /// </summary>
        private string GetValueToShow(string valueToShow)
        { 
            if (this._isInch)
            {
                return Inch.MmToInch(Globalization.floatParse(valueToShow)).ToString();
            }
            else
            {
                // Metric mode drops everything from the first comma, or else from the first
                // period, so "1234,56" and "1234.9" both show as 1234.
                int pointPosition = valueToShow.IndexOf(',');
                if (pointPosition < 0 )
                    pointPosition = valueToShow.IndexOf('.');

                if (pointPosition >= 0)
                    valueToShow = valueToShow.Substring(0, pointPosition);

                return Globalization.floatParse(valueToShow).ToString();
            }

        }

        /// <summary>
        /// Reconciles the parts of one orientation with their Full total. If the total is auto, no
        /// part may be auto and the total becomes the sum of all parts. Otherwise the manual parts
        /// must not exceed the total, and the remainder is shared equally by the auto parts.
        /// </summary>
        private bool Validate(int orientation)
        {
            List<WSArrowView> arrows = orientation == 1 ? this.arrowsH : this.arrowsV;
            DimensionCoordinate full = _dimensionCoordinates.Where(x => x.Full && x.Orientation == orientation).ToList().FirstOrDefault();

            // The total's view is found by the coordinate ID that ArrowFactory assigned as the
            // arrow's Id.
            WSArrowView fullView = FindViewById<WSArrowView>(full.ID);
            float fullMMValue = Globalization.floatParse(fullView.dimText.Text);

            // --- Check if the values match
            if (fullView.AutoValue)
            {
                if (arrows.Where(x => x.AutoValue == true && x.isSum == false).Count() > 0)
                {
                    return false;
                }
            }
            float smallMMValue = 0;
            if (fullView.AutoValue)
            {
                foreach (WSArrowView item in arrows.Where(x => x.isSum == false))
                {
                    smallMMValue += Globalization.floatParse(item.dimText.Text);
                }
                fullView.dimText.Text = smallMMValue.ToString();
            }
            else
            {
                foreach (WSArrowView item in arrows.Where(x => x.AutoValue == false && x.isSum == false))
                {
                    smallMMValue += Globalization.floatParse(item.dimText.Text);
                }
                if (smallMMValue > fullMMValue)
                {
                    return false;
                }
                else
                {
                    // Example: total 1000, manual parts 300 and 200, two auto parts: each becomes
                    // 250. With no auto parts the float division gives a non-finite value, but the
                    // loop writes nothing.
                    float autoValue = (fullMMValue - smallMMValue) / arrows.Where(x => x.AutoValue == true && x.isSum == false).Count();
                    foreach (WSArrowView item in arrows.Where(x => x.AutoValue == true && x.isSum == false))
                    {
                        item.dimText.Text = autoValue.ToString();
                    }
                }
            }

			// --- Check if differnce between startmeasure and new measure > threshold

			float newValue = Globalization.floatParse (fullView.dimText.Text);
			// Only the total is checked against its coordinate's DefaultValue, after any auto sum
			// was written into it; a start value of 0 makes any change exceed the threshold.
			float startValue = Globalization.floatParse (full.DefaultValue);

			float valueDifference = Math.Abs (newValue - startValue);
			// The allowed change and the message's percentage are both measured against the start
			// value. Start 1000, new 1100, mas 0.05: difference 100 > 50, so the dialog shows
			// 100/10 − 5 = "5.00".
			float maxDifference = startValue * mas;

			if (valueDifference > maxDifference) {

				// The dialog only informs: its OK button does nothing and Validate still returns
				// true, so the values are saved.
				AlertDialog masDialog = new AlertDialog.Builder(Context)
					.SetTitle(GlobalTranslation.Instance.Tx("Maßänderung", 500, 596))
					.SetMessage(GlobalTranslation.Instance.Tx("Maßänderungsschwelle wurde um #1% überschritten", 500, 597, (valueDifference / (startValue / 100f) - mas * 100f).ToString("0.00")))
					.SetNeutralButton(GlobalTranslation.Instance.Tx("OK", 500, 598), (s, a) => 
						{
						})
					.Create();
				masDialog.Show ();
			}
            return true;
        }
    }
}
