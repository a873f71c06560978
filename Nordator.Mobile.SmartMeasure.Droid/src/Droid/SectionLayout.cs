/*
 * A FrameLayout that draws a wall-section image scaled to fit and centred, lays measurement arrows
 * over it from coordinate data, and lets the user drag a measure-level bar and drop it into one of
 * three bands. SetWallSection connects the view to WallSectionLogic and Bluetooth events and
 * starts a calculation. The NeedsRefresh handler then rebuilds the arrows and the image. OnLayout
 * computes scale and offsets whenever the size changes, then lays every arrow out again, so any
 * RequestLayout call (during a drag or after an animation) makes the arrows follow the bar.
 * InvalidateArrows reads arrowsData, which only exists after AddArrows has run once.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Nordator.Mobile.SmartMeasure.Data;
using System.Linq;
using Java.Lang;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Droid;
using Nordator.Framework.Translation;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    public class SectionLayout : FrameLayout
    {
        /// <summary>
        /// Pixel offsets that centre the fitted drawing inside this layout; both are added to every
        /// arrow position.
        /// </summary>
        private int xoffset, yoffset;
        /// <summary>
        /// Ratio from source-bitmap pixels to displayed pixels; coordinate data is in bitmap pixels
        /// and is multiplied by this.
        /// </summary>
        private float scale;

        private DisplayMetrics displayMetrics = new DisplayMetrics();
        /// <summary>
        /// Displayed size of the drawing after aspect-ratio fitting, used to mirror arrow positions
        /// in the outer view.
        /// </summary>
        private int imageWidth, imageHeight;
        /// <summary>
        /// Last touch position during a drag; only lastY is read, to compute each move's delta.
        /// </summary>
        private float lastX, lastY;
        /// <summary>
        /// True from a Down inside the bar until Up or Cancel, so only drags that started on the
        /// bar move it.
        /// </summary>
        private bool isMLMoving = false;

        public ImageView SectionDrawing { get; set; }
        public MeasureLevelView measureLevelView { get; set; }
        public StatusIndicatorView statusIndicatorView { get; set; }

        public WallSection WallSection { get; internal set; }
        public WallSectionLogic WallSectionLogic { get; internal set; }
        /// <summary>
        /// Two-way maps between arrows and their coordinates, rebuilt together by RemoveAllArrows;
        /// coordinates marked IsDeepMeasure are in neither.
        /// </summary>
        private Dictionary<SectionArrowView, SingleCordData> arrowsData;
        private Dictionary<SingleCordData, SectionArrowView> coordsData;
        private IBluetoothLE BtInterface;

        /// <summary>
        /// Kept so arrows created later by AddArrows get the connected colour without waiting for a
        /// new connection event.
        /// </summary>
        private bool _isBtConnected = false;
        public SectionLayout(Android.Content.Context context)
            : base(context)
        {
            Initialize();
        }

        public SectionLayout(Android.Content.Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public SectionLayout(Android.Content.Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }
        /// <summary>
        /// Children are added as drawing, bar, indicator, so the bar draws above the drawing;
        /// arrows added later by AddArrows draw above all three.
        /// </summary>
        private void Initialize()
        {

            displayMetrics = Context.Resources.DisplayMetrics;

            SectionDrawing = new ImageView(Context);
            SectionDrawing.SetAdjustViewBounds(true);
            SectionDrawing.SetBackgroundColor(Android.Graphics.Color.LightGray);
            SectionDrawing.SetScaleType(ImageView.ScaleType.FitCenter);


            
            measureLevelView = new MeasureLevelView(Context);
            // Full width and 20 dp high; the touch hit test and the flexible arrow ends rely on
            // this Height.
            measureLevelView.LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.MatchParent, dp(20));

            statusIndicatorView = new StatusIndicatorView(Context);
            statusIndicatorView.Visibility = Android.Views.ViewStates.Invisible;

            AddView(SectionDrawing);
            AddView(measureLevelView);
            AddView(statusIndicatorView);
        }

        /// <summary>
        /// Converts dp to pixels, truncating; at density 2.625, dp(20) gives 52.
        /// </summary>
        private int dp(int value)
        {
            return (int)(value * displayMetrics.Density);
        }
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            if (changed)
            {
                // InJustDecodeBounds reads only the bitmap's dimensions without allocating its
                // pixels.
                Android.Graphics.BitmapFactory.Options bitmapOptions = new Android.Graphics.BitmapFactory.Options();
                bitmapOptions.InJustDecodeBounds = true;
                Android.Graphics.BitmapFactory.DecodeResource(Resources, WallSectionsResources.GetResource(WallSectionLogic.Groups.ImageName), bitmapOptions);

                // Compares aspect ratios to pick the fitting side. Bitmap 400x800 (0.5) in a
                // 1000x1000 layout (1.0) is narrower, so height fits: imageWidth 400*1000/800 =
                // 500, imageHeight 1000, scale 1.25, xoffset 250, yoffset 0.
                if ((float)bitmapOptions.OutWidth / (float)bitmapOptions.OutHeight < (float)Width / (float)Height)
                {
                    imageWidth = bitmapOptions.OutWidth * Height / bitmapOptions.OutHeight;
                    imageHeight = Height;
                    scale = (float)Height / (float)bitmapOptions.OutHeight;
                }
                else
                {
                    imageWidth = Width;
                    imageHeight = bitmapOptions.OutHeight * Width / bitmapOptions.OutWidth;
                    scale = (float)Width / (float)bitmapOptions.OutWidth;
                }

                xoffset = (Width - imageWidth) / 2;
                yoffset = (Height - imageHeight) / 2;

                // The bar is snapped without animation because its target depends on the new
                // drawing height and offsets.
                MoveMLToPosition(false);
            }
            
            // Uses the last computed size and offsets on every pass, including passes where
            // changed is false.
            SectionDrawing.Layout(xoffset, yoffset, imageWidth + xoffset, imageHeight + yoffset);
            // A 40 dp square placed 8 dp from the top and right edges of this layout.
            statusIndicatorView.Layout(right - left - dp(48), dp(8), right - left - dp(8), dp(48));

            // Runs on every layout pass, so flexible arrow ends track the bar's current
            // TranslationY.
            InvalidateArrows();
        }

        /// <summary>
        /// Places each arrow in pixels. An arrow end flagged as flexible is moved to the bar's
        /// lower edge, measured from the drawing's top. When the bar sits at the matching end, the
        /// arrow slides 40 dp aside.
        /// </summary>
        private void InvalidateArrows()
        {

            foreach (var arrowData in arrowsData)
            {
                var arrow = arrowData.Key;
                var coord = arrowData.Value;

                var x1 = coord.Start.X * scale;
                var y1 = coord.Start.Y * scale;
                var x2 = coord.End.X * scale;
                var y2 = coord.End.Y * scale;


                if (coord.FlexCordState == FlexibleCoordState.Start)
                {
                    // The bar's top on screen is its TranslationY, since FrameLayout places it at
                    // top 0; adding Height gives its lower edge, and subtracting yoffset makes it
                    // drawing-relative like the scaled coordinates.
                    y1 = measureLevelView.TranslationY + measureLevelView.Height - yoffset;
                    if (WallSection.IndicatorState == IndicatorState.Top)
                    {
                        arrow.Animate().TranslationX(dp(40));
                    }
                    else
                    {
                        arrow.Animate().TranslationX(0);
                    }
                }
                if (coord.FlexCordState == FlexibleCoordState.End)
                {
                    y2 = measureLevelView.TranslationY + measureLevelView.Height - yoffset;
                    if (WallSection.IndicatorState == IndicatorState.Bottom)
                    {
                        arrow.Animate().TranslationX(dp(40));
                    }
                    else
                    {
                        arrow.Animate().TranslationX(0);
                    }
                }

                int dimension = 0;

                int xLayout = 0;
                int yLayout = 0;

                // The inner view uses coordinates as given. The outer view mirrors them: vertical
                // sections flip y (imageHeight minus the larger y), horizontal sections flip x.
                if (WallSection.InnerView)
                {
                    xLayout = Convert.ToInt32(System.Math.Min(x1, x2)) + xoffset;
                    yLayout = Convert.ToInt32(System.Math.Min(y1, y2)) + yoffset;
                }
                else
                {
                    if (WallSection.Orientation == WallSectionOrientation.vertical)
                    {
                        xLayout = Convert.ToInt32(System.Math.Min(x1, x2)) + xoffset;
                        yLayout = imageHeight - Convert.ToInt32(System.Math.Max(y1, y2)) + yoffset;
                    }
                    else
                    {
                        xLayout = imageWidth - Convert.ToInt32(System.Math.Max(x1, x2)) + xoffset;
                        yLayout = Convert.ToInt32(System.Math.Min(y1, y2)) + yoffset;
                    }
                }

                // Vertical sections get a horizontal arrow spanning |x1-x2|, 40 dp tall and
                // centred on the line by the 20 dp shift. Horizontal sections get the transposed
                // shape.
                if (WallSection.Orientation == WallSectionOrientation.vertical)
                {
                    yLayout -= dp(20);
                    dimension = System.Convert.ToInt32(System.Math.Abs(x1 - x2));
                    arrow.Layout(xLayout, yLayout, xLayout + dimension, yLayout + dp(40));
                }
                else
                {
                    xLayout -= dp(20);
                    dimension = System.Convert.ToInt32(System.Math.Abs(y1 - y2));
                    arrow.Layout(xLayout, yLayout, xLayout + dp(40), yLayout + dimension);

                }
            }
        }

        /// <summary>
        /// Consumes the gesture only when it starts on the bar. Returning true on Down is what
        /// makes Android deliver the later Move and Up events here. Other touches go to the base
        /// class.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    if (e.GetY() > measureLevelView.TranslationY &&
                        e.GetY() < measureLevelView.TranslationY + measureLevelView.Height)
                    {
                        lastX = e.GetX();
                        lastY = e.GetY();

                        isMLMoving = true;
                        return true;
                    }
                    else
                    {
                        isMLMoving = false;
                    }
                    break;
                case MotionEventActions.Move:
                    if (isMLMoving)
                    {
                        // Adds the finger's vertical delta to the bar. RequestLayout makes
                        // OnLayout reposition the arrows that are tied to the bar.
                        measureLevelView.TranslationY += e.GetY() - lastY;
                        lastY = e.GetY();
                        this.RequestLayout();
                        return true;
                    }
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    if (isMLMoving)
                    {
                        SetMeasureLevel(e);
                        this.RequestLayout();
                        isMLMoving = false;
                        return true;
                    }
                    break;
            }

            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Dropping the bar more than its own height above this view's top hides it and removes all
        /// measure levels. Any other drop picks a position and animates the bar to it.
        /// </summary>
        private void SetMeasureLevel(MotionEvent e)
        {
            if (e.GetY() < -measureLevelView.Height)
            {
                measureLevelView.Visibility = ViewStates.Gone;

                WallSectionLogic.RemoveAllML();
            }
            else
            {
                measureLevelView.Visibility = ViewStates.Visible;

                // The release point is split into thirds of the drawing height, offset by yoffset:
                // the upper third maps to Bottom, the middle to Middle and the lower to Top.
                if (e.GetY() < SectionDrawing.Height * 0.33f + yoffset)
                {
                    // Example: drawing height 900, yoffset 50. A release at y 300 (< 347) gives
                    // Bottom, y 600 (< 644) gives Middle, and y 700 gives Top.
                    WallSectionLogic.ChangeMLPosition(IndicatorState.Bottom);
                }
                else if (e.GetY() < SectionDrawing.Height * 0.66f + yoffset)
                {
                    WallSectionLogic.ChangeMLPosition(IndicatorState.Middle);
                }
                else
                {
                    WallSectionLogic.ChangeMLPosition(IndicatorState.Top);
                }

                MoveMLToPosition();
            }
        }

        /// <summary>
        /// Computes the bar's target TranslationY from the section's IndicatorState. With animation
        /// it moves over 250 ms and then requests a layout so the arrows follow. Without animation
        /// it jumps, and the caller's layout pass places the arrows.
        /// </summary>
        private void MoveMLToPosition(bool withAnimation = true)
        {
            float yPos = 0;
            // The bar is centred on 5%, 54% or 95% of the drawing height (integer half of its
            // height subtracted). Otherwise it is parked one bar-height above the top, outside the
            // view.
            if (WallSection.IsMeterLevel && WallSection.Orientation == WallSectionOrientation.horizontal)
            {
                switch (WallSection.IndicatorState)
                {
                    case IndicatorState.Bottom:
                        yPos = SectionDrawing.Height * 0.05f - measureLevelView.Height / 2 + yoffset;
                        break;
                    case IndicatorState.Middle:
                        yPos = SectionDrawing.Height * 0.54f - measureLevelView.Height / 2 + yoffset;
                        break;
                    case IndicatorState.Top:
                        yPos = SectionDrawing.Height * 0.95f - measureLevelView.Height / 2 + yoffset;
                        break;
                }
            }
            else
            {
                yPos = -measureLevelView.Height;
            }

            if (withAnimation)
            {
                measureLevelView.Animate().SetDuration(250).TranslationY(yPos).WithEndAction(new Runnable(() =>
                {
                    this.RequestLayout();
                }));
            }
            else
            {
                measureLevelView.TranslationY = yPos;
            }
        }

        /// <summary>
        /// Detaches exactly the four handlers that SetWallSection attaches; it needs
        /// WallSectionLogic and BtInterface to still be set.
        /// </summary>
        public void UnsubscribeEvents()
        {
            WallSectionLogic.NeedsRefresh -= WallSectionLogic_NeedsRefresh;
            WallSectionLogic.OnError -= WallSectionLogic_OnError;
            WallSectionLogic.OnWarning -= WallSectionLogic_OnWarning;
            BtInterface.OnConnectionStateChanged -= BtInterface_OnConnectionStateChanged;
        }

        /// <summary>
        /// Handlers are subscribed here and removed only in UnsubscribeEvents. Calling this method
        /// twice doubles them.
        /// </summary>
        public void SetWallSection(WallSection wallSection, IBluetoothLE btInterface)
        {
            WallSection = wallSection;
            BtInterface = btInterface;

            WallSectionLogic.NeedsRefresh += WallSectionLogic_NeedsRefresh;
            WallSectionLogic.OnError += WallSectionLogic_OnError;
            WallSectionLogic.OnWarning += WallSectionLogic_OnWarning;
            BtInterface.OnConnectionStateChanged += BtInterface_OnConnectionStateChanged;
            // The handlers are attached before Calculate runs, so events it raises already reach
            // this view.
            WallSectionLogic.Calculate(false);
        }

        /// <summary>
        /// Snaps the bar without animation, then rebuilds arrows, image and bar visibility from the
        /// new logic state.
        /// </summary>
        private void WallSectionLogic_NeedsRefresh()
        {
            this.MoveMLToPosition(false);
            RefreshWallSectionData();
        }

        /// <summary>
        /// Recolours only existing arrows whose coordinate is IsDefault: red when connected, light
        /// blue otherwise. The stored flag covers arrows created later.
        /// </summary>
        void BtInterface_OnConnectionStateChanged(bool isConnected)
        {
            _isBtConnected = isConnected;
            foreach (var data in coordsData.Keys.Where(x => x.IsDefault))
            {
                if (isConnected)
                {
					coordsData[data].LineColor = ColorProvider.FromRGB(OrgaColors.Red);
                }
                else
                {
					coordsData [data].LineColor = ColorProvider.FromRGB (OrgaColors.LightBlue);
                }
            }
            RequestLayout();
        }
        /// <summary>
        /// Shows the logic's warning text in a dialog with a translated title; the OK button only
        /// closes it.
        /// </summary>
        void WallSectionLogic_OnWarning(string msg)
        {
            var dialog = new AlertDialog.Builder(Context)
                .SetTitle(GlobalTranslation.Instance.Tx("Warnung", 500, 599))
                .SetMessage(msg)
                .SetNeutralButton(GlobalTranslation.Instance.Tx("OK", 500, 601), (s, a) =>
                {
                }).Create();
            dialog.Show();
        }

        private void WallSectionLogic_OnError(bool error)
        {
            statusIndicatorView.Visibility = error ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
        }
        /// <summary>
        /// Drops and recreates every arrow, then decodes the image again with flags chosen by
        /// orientation and InnerView. This mirrors the same cases that InvalidateArrows mirrors.
        /// </summary>
        public void RefreshWallSectionData()
        {
            AddArrows();
            if (WallSection.Orientation == WallSectionOrientation.vertical)
            {
                SectionDrawing.SetImageBitmap(ImageTool.DecodeResource(Resources, WallSectionsResources.GetResource(WallSectionLogic.Groups.ImageName), !WallSection.InnerView, false));
            }
            else
            {
                SectionDrawing.SetImageBitmap(ImageTool.DecodeResource(Resources, WallSectionsResources.GetResource(WallSectionLogic.Groups.ImageName), false, !WallSection.InnerView));
            }

            if (WallSection.IsMeterLevel)
            {
                measureLevelView.Visibility = ViewStates.Visible;
            }
            else
            {
                measureLevelView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Walks the children backwards so removing one does not shift the indices still to be
        /// checked; the drawing, bar and indicator stay.
        /// </summary>
        private void RemoveAllArrows()
        {
            arrowsData = new Dictionary<SectionArrowView, SingleCordData>();
            coordsData = new Dictionary<SingleCordData, SectionArrowView>();

            for (int i = ChildCount - 1; i >= 0; i--)
            {
                if (GetChildAt(i) is SectionArrowView)
                {
                    RemoveViewAt(i);
                }
            }
        }

        /// <summary>
        /// Creates one arrow per measure coordinate, skipping deep measures. An element measure
        /// shows PositionDimension and an auto-calculated value is read-only; both are grey. Any
        /// other arrow opens a calculator popup when tapped.
        /// </summary>
        private void AddArrows(bool withAnimation = true)
        {
            RemoveAllArrows();

            foreach (var coordData in WallSectionLogic.MeasureCoords.Keys)
            {
                if (coordData.IsDeepMeasure)
                    continue;
				
                SectionArrowView arrow = new SectionArrowView(Context);
                arrowsData.Add(arrow, coordData);
                coordsData.Add(coordData, arrow);

                // Default coordinates are red only while Bluetooth is connected; the element and
                // auto branches below override this with grey.
                if (coordData.IsDefault && _isBtConnected)
                {
					arrow.LineColor = ColorProvider.FromRGB(OrgaColors.Red);
                }
                else
                {
					arrow.LineColor = ColorProvider.FromRGB(OrgaColors.LightBlue);
                }

                var detail = WallSectionLogic.MeasureCoords[coordData];
                arrow.Text = detail.Value;

                if (WallSection.Orientation == WallSectionOrientation.vertical)
                {
                    arrow.IsHorizontal = true;
                }
                else
                {
                    arrow.IsHorizontal = false;
                }

                if (coordData.IsElementMeasure)
                {
                    arrow.Text = WallSectionLogic.PositionDimension;
                    arrow.Clickable = false;
                    arrow.CommentText = GlobalTranslation.Instance.Tx("(Elementmaß)", 500, 523);
					arrow.LineColor = ColorProvider.FromRGB(OrgaColors.LightGrey);
                }
                else if (detail.IsAutoCalced)
                {
					arrow.Clickable = false;
					arrow.CommentText = GlobalTranslation.Instance.Tx("(Auto)", 500, 522);
					arrow.LineColor = ColorProvider.FromRGB (OrgaColors.LightGrey);
                    
                }
                else
                {
                    // Live measurements are paused while the popup is open and resumed on dismiss.
                    // The whole layout is shifted by an animated translation computed from its own
                    // centre and the tapped arrow's centre, then shifted back to 0 on dismiss.
                    arrow.Click += (sender, e) =>
                    {
                        WallSectionLogic.ParentLogic.UnsubscribeMeasurements();

                        var calc = new CalculatorPopupWindow(Context, detail.Value, this, this.Width / 2, -this.Height / 2, BtInterface);
                        calc.popWindow.DismissEvent += (s, evt) =>
                        {
                            Animate().TranslationX(0);
                            Animate().TranslationY(0);

                            WallSectionLogic.ParentLogic.SubscribeMeasurements();
                        };
                        calc.OnResult += (value) =>
                        {
                            // The entered value is written back for this arrow's detail.
                            WallSectionLogic.SetValue(value, detail);
                        };
                        var desiredX = this.Width / 2 + GetX();
                        var desiredY = this.Height / 2 + GetY();
                        Animate().TranslationX(desiredX - arrow.GetX() - arrow.Width / 2);
                        Animate().TranslationY(desiredY - arrow.GetY() - arrow.Height / 2);

                    };
                }

                AddView(arrow);
            }
        }
    }
}
