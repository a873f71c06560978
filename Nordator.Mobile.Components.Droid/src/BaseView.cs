/*
 * Custom Android view that holds a list of points plus line and text styling for drawing. Every
 * constructor funnels into one initializer, so defaults match however the view is created. Scaling
 * or moving the points changes them in place and requests a redraw.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Nordator.Mobile.Components.Droid
{
  using PointF = Android.Graphics.PointF;
  public class BaseView : View
  {
    protected Paint paint;

    /// <summary>
    /// Each constructor calls Initialize so defaults are set even when inflated from XML.
    /// </summary>
    public BaseView (Context context) : base (context)
    {
      Initialize ();

    }

    public BaseView (Context context, IAttributeSet attrs) : base (context, attrs)
    {
      Initialize ();
    }

    public BaseView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
    {
      Initialize ();
    }

    private void Initialize ()
    {
      // Default Values are here

      Points = new List<PointF>();
      // Points starts empty, so scaling before any are added only triggers a redraw.
      LineWidth = 5;
      LineColor = Color.Black;
      TextColor = Color.Black;
      Text = string.Empty;
      TextSize = 45;

      paint = new Paint ();
    }

    public List<PointF> Points { get; set; }
    public float LineWidth { get; set; }
    public Color LineColor { get; set; }
    public Color TextColor { get; set; }
    public int TextSize { get; set; }
    public string Text { get; set; }

    public void ScaleOrMoveAllPoints(float factor, float offsetX, float offsetY)
    {
      // Android.Graphics.PointF is a class, so assigning X and Y changes the stored points in
      // place; scaling comes before the offset, e.g. factor 2 with offset (10, 0) turns (3, 4)
      // into (16, 8).
      for (int i = 0; i < Points.Count; i++) {
        Points [i].X = Points [i].X * factor + offsetX;
        Points [i].Y = Points [i].Y * factor + offsetY;
      }

      Invalidate ();
    }

    override protected void OnDraw(Canvas canvas)
    {
      // Copies the current properties onto the shared paint on every draw, so later drawing with
      // it uses up-to-date styling.
      paint.Color = LineColor;
      paint.StrokeWidth = LineWidth;
      paint.TextSize = TextSize;
      paint.TextAlign = Paint.Align.Center;
    }

  }
}
