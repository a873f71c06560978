namespace Nordator.Mobile.Components.Droid
{
    using System;
    using System.Collections.Generic;
    using Android.Graphics;

    /// <summary>
    /// Hit tests for the sketch objects' touch handling.
    /// </summary>
    public static class SketchToolUtils
    {
        /// <summary>
        /// True when the point lies within tolerance of the polyline (of its only point, if it has one).
        /// </summary>
        public static bool CheckPointOnPath(List<PointF> path, PointF point, float tolerance)
        {
            if (path.Count == 1)
                return CheckPoint(path[0], point, tolerance);
            for (int i = 1; i < path.Count; i++)
            {
                float dx = path[i].X - path[i - 1].X, dy = path[i].Y - path[i - 1].Y;
                float lengthSquared = dx * dx + dy * dy;
                float t = lengthSquared == 0 ? 0 : ((point.X - path[i - 1].X) * dx + (point.Y - path[i - 1].Y) * dy) / lengthSquared;
                t = Math.Max(0, Math.Min(1, t));
                if (CheckPoint(new PointF(path[i - 1].X + t * dx, path[i - 1].Y + t * dy), point, tolerance))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the point lies in the rectangle spanned by corners[0] and corners[1], in any order.
        /// </summary>
        public static bool CheckPointInRect(List<PointF> corners, PointF point)
        {
            return point.X >= Math.Min(corners[0].X, corners[1].X) && point.X <= Math.Max(corners[0].X, corners[1].X)
                && point.Y >= Math.Min(corners[0].Y, corners[1].Y) && point.Y <= Math.Max(corners[0].Y, corners[1].Y);
        }

        /// <summary>
        /// True when the point is at most tolerance away from the reference point.
        /// </summary>
        public static bool CheckPoint(PointF reference, PointF point, float tolerance)
        {
            float dx = point.X - reference.X, dy = point.Y - reference.Y;
            return dx * dx + dy * dy <= tolerance * tolerance;
        }
    }
}
