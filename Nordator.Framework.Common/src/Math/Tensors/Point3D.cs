/*
 * A serializable, mutable point that compares equal on exact coordinates. Adding a Vector3D
 * returns a new point and leaves both operands unchanged.
 */
using System.Runtime.Serialization;

namespace Nordator.Framework.Common.Math.Tensors
{
    [DataContract]
    public class Point3D
    {
        [DataMember] public double X { get; set; }
        [DataMember] public double Y { get; set; }
        [DataMember] public double Z { get; set; }

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3D operator +(Point3D point, Vector3D offset)
        {
            return new Point3D(point.X + offset.X, point.Y + offset.Y, point.Z + offset.Z);
        }

        public override bool Equals(object obj)
        {
            var point = obj as Point3D;
            return point != null && point.X == X && point.Y == Y && point.Z == Z;
        }

        public override int GetHashCode()
        {
            // Because * binds before ^, this is X ^ (Y*31) ^ (Z*961), with 961 being 31 squared.
            // Points with the same coordinates therefore get the same hash.
            return X.GetHashCode() ^ Y.GetHashCode() * 31 ^ Z.GetHashCode() * 961;
        }
    }
}
