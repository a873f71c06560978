/*
 * Draws a straight segment through the inherited DrawLineView drawing and adds a two-stroke head
 * at each end. Each head is built from the segment's angle plus and minus ArrowHeadAngle, with
 * strokes of length ArrowHeadLenght.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Graphics;
using Java.Lang;

namespace Nordator.Mobile.Components.Droid
{
    using PointF = Android.Graphics.PointF;
    public class DrawArrowView : DrawLineView
    {
        #region Constructor
        public DrawArrowView(Context context) : base(context)
        {
            Initialize();
        }

        public DrawArrowView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DrawArrowView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion
        #region Private
        private void Initialize()
        {
            // π/8 is 22.5 degrees, so the two strokes of a head are 45 degrees apart.
            ArrowHeadAngle = (float)(System.Math.PI / 8);
            ArrowHeadLenght = 40f;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // This is called twice with the ends swapped, so heads are drawn at both Points[0] and
            // Points[1]; the shape therefore needs at least two points.
            DrawArrowHead(Points[0], Points[1], canvas);
            DrawArrowHead(Points[1], Points[0], canvas);
        }

        private void DrawArrowHead(PointF point1, PointF point2, Canvas canvas)
        {
            float endPointX;
            float endPointY;

            float slope = (point1.Y - point2.Y) / (point1.X - point2.X);
            // Atan only returns angles between -90 and 90 degrees, so the sign below decides
            // whether the strokes run toward positive or negative X, which is always toward
            // point2.
            float slopeAngle = (float)System.Math.Atan(slope);
            float right = point1.X - point2.X < 0 ? 1 : -1;
            float down = point1.X - point2.X < 0 ? 1 : -1;

            // Example: with point1 at (0,0) and point2 at (100,0), the slope is 0 and the sign is
            // +1, so the strokes end near (36.96, 15.31) and (36.96, -15.31), running from the tip
            // at point1 back along the shaft.
            endPointX = point1.X + right * (float)System.Math.Cos(slopeAngle + ArrowHeadAngle) * ArrowHeadLenght;
            endPointY = point1.Y + down * (float)System.Math.Sin(slopeAngle + ArrowHeadAngle) * ArrowHeadLenght;

            canvas.DrawLine(point1.X, point1.Y, endPointX, endPointY, paint);

            endPointX = point1.X + right * (float)System.Math.Cos(slopeAngle - ArrowHeadAngle) * ArrowHeadLenght;
            endPointY = point1.Y + down * (float)System.Math.Sin(slopeAngle - ArrowHeadAngle) * ArrowHeadLenght;

            canvas.DrawLine(point1.X, point1.Y, endPointX, endPointY, paint);
        }
        #endregion

        #region Variables
        public float ArrowHeadAngle { get; set; }
        public float ArrowHeadLenght { get; set; }
        #endregion
    }
}
