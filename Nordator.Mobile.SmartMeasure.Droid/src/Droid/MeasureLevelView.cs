/*
 * Draws a measurement bar: an orange line along the bottom edge, a black text label just above it,
 * and a small triangle at the right end whose size follows the view's height. Display metrics are
 * read once at construction so that the dp sizes used in OnDraw scale with screen density, and the
 * label shows measureLevelValue.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Nordator.Mobile.SmartMeasure.Data;
using Android.App;
using Android.Runtime;

namespace Nordator.Mobile.SmartMeasure.Droid
{
  public class MeasureLevelView : View
  {
    #region Instance Variables
    protected DisplayMetrics displayMetrics = new DisplayMetrics();
    #endregion

    #region Constructors
    public MeasureLevelView(Context context)
      : base(context)
    {
      Initialize();
    }

    public MeasureLevelView(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
      Initialize();
    }

    public MeasureLevelView(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle)
    {
      Initialize();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Shared by all three constructors; the view's Context must be an Activity, because the cast
    /// here throws otherwise.
    /// </summary>
    private void Initialize()
    {
      // get display metrics
      ((Activity)this.Context).WindowManager.DefaultDisplay.GetMetrics(this.displayMetrics);

      // Default measure level
      this.measureLevelValue = "1.0 [m]";
    }
    #endregion

    #region Protected Methods
    //Conversion from dp to pixels
    protected int dp(int value)
    {
      // Scales by density and truncates toward zero: with density 2.5, dp(8) gives 20 and dp(2)
      // gives 5.
      return (int)(value * displayMetrics.Density);
    }
    #endregion

    #region Public Methods & Properties    
    public String measureLevelValue { get; set; }

    #endregion

    #region Overrides
    protected override void OnDraw(Canvas canvas)
    {
      base.OnDraw(canvas);

      //Create paint for lines
      Paint paint = new Paint { Color = Android.Graphics.Color.Argb(255, 255, 136, 0), StrokeWidth = dp(2) };

      //Create paint for text
      Paint textPaint = new Paint { TextSize = (float) (canvas.Height - dp(8)), Color = Android.Graphics.Color.Black};

      //Draw line in measure level
      canvas.DrawLine(0, canvas.Height, canvas.Width, canvas.Height, paint);

      //Draw text
      canvas.DrawText(this.measureLevelValue, 10, canvas.Height - dp(8), textPaint);

      //Draw measure level icons
      //first icon
      canvas.DrawLine(canvas.Width, 0, canvas.Width - canvas.Height, canvas.Height, paint);

      //second icon
      canvas.DrawLine(canvas.Width - canvas.Height, canvas.Height, canvas.Width - 2*canvas.Height, 0, paint);

      //third icon
      canvas.DrawLine(canvas.Width - 2*canvas.Height, 0, canvas.Width, 0, paint);
    }

    #endregion
  }
}
