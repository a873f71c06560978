/*
 * Holds an affine transform as a copied 3x3 array plus a translation vector. The product with a
 * Vector3D applies only the rows, and the product with a Point3D reuses it and then adds the
 * translation.
 */
namespace Nordator.Framework.Common.Math.Tensors
{
    /// <summary>
    /// An affine transform: a 3x3 linear part applied to vectors, plus a translation that only
    /// points receive.
    /// </summary>
    public class Matrix3D
    {
        readonly double[,] linear;
        readonly Vector3D translation;

        public Matrix3D(Vector3D row0, Vector3D row1, Vector3D row2, Vector3D translation)
        {
            // The row components are copied into the array, so later changes to a row vector don't
            // reach the matrix. The translation is kept as the given reference.
            linear = new double[,] { { row0.X, row0.Y, row0.Z }, { row1.X, row1.Y, row1.Z }, { row2.X, row2.Y, row2.Z } };
            this.translation = translation;
        }

        public static Vector3D operator *(Matrix3D m, Vector3D v)
        {
            return new Vector3D(m.linear[0, 0] * v.X + m.linear[0, 1] * v.Y + m.linear[0, 2] * v.Z,
                                m.linear[1, 0] * v.X + m.linear[1, 1] * v.Y + m.linear[1, 2] * v.Z,
                                m.linear[2, 0] * v.X + m.linear[2, 1] * v.Y + m.linear[2, 2] * v.Z);
        }

        public static Point3D operator *(Matrix3D m, Point3D p)
        {
            Vector3D v = m * new Vector3D(p.X, p.Y, p.Z);
            // For example, identity rows with translation (5,0,0) leave vector (1,2,3) as it is
            // but move point (1,2,3) to (6,2,3).
            return new Point3D(v.X + m.translation.X, v.Y + m.translation.Y, v.Z + m.translation.Z);
        }
    }
}
