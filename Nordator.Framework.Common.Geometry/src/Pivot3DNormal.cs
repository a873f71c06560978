using System.Runtime.Serialization;
using Nordator.Framework.Common.Math.Tensors;

namespace Nordator.Framework.Common.Geometry
{
    public interface IPivotNormal : ITransformable<IPivotNormal>
    {
        Point3D Location { get; }
        Matrix3D CalculateMatrixToOrigin();
    }

    /// <summary>
    /// A point with its local frame: the tangent, the normal and their cross product.
    /// </summary>
    [DataContract]
    public class Pivot3DNormal : IPivotNormal
    {
        [DataMember] public Point3D Location { get; set; }
        [DataMember] public Vector3D Normal { get; set; }
        [DataMember] public Vector3D Tangent { get; set; }

        public Pivot3DNormal(Point3D location, Vector3D normal, Vector3D tangent)
        {
            Location = location;
            Normal = normal;
            Tangent = tangent;
        }

        public IPivotNormal Transform(Matrix3D matrix)
        {
            return new Pivot3DNormal(matrix * Location, matrix * Normal, matrix * Tangent);
        }

        /// <summary>
        /// Moves the pivot to the origin with its tangent on X and its normal on Y.
        /// </summary>
        public Matrix3D CalculateMatrixToOrigin()
        {
            Vector3D t = Tangent.Normalized, n = Normal.Normalized, b = t.Cross(n);
            var rotation = new Matrix3D(t, n, b, new Vector3D(0, 0, 0));
            Point3D moved = rotation * Location;
            return new Matrix3D(t, n, b, new Vector3D(-moved.X, -moved.Y, -moved.Z));
        }

        public override bool Equals(object obj)
        {
            var pivot = obj as Pivot3DNormal;
            return pivot != null && pivot.Location.Equals(Location) && pivot.Normal == Normal && pivot.Tangent == Tangent;
        }

        public override int GetHashCode()
        {
            return Location.GetHashCode();
        }
    }
}
