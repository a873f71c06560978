/*
 * Renders a freehand stroke as a chain of straight segments, joining each stored point to the next
 * one after the base view has drawn.
 */
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    using PointF = Android.Graphics.PointF;
    /// <summary>
    /// Freehand stroke drawn as segments between consecutive points; a single point draws nothing.
    /// </summary>
    public class DrawFreeLineView : BaseView
    {
        #region Constructor
        public DrawFreeLineView(Context context) : base(context)
        {
            Initialize();
        }

        public DrawFreeLineView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DrawFreeLineView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion
        #region Private
        private void Initialize()
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // The check also keeps the Points[0] read below from failing on an empty list.
            if (Points.Count >= 2)
            {
                // Three points A, B, C give two lines, A to B and B to C. The variable previous
                // carries each segment's end point forward to start the next segment.
                PointF previous = Points[0];
                foreach (PointF point in Points.Skip(1))
                {
                    canvas.DrawLine(previous.X, previous.Y, point.X, point.Y, paint);
                    previous = point;
                }
            }
        }
        #endregion
    }
}
