/*
 * A serializable, mutable vector with length, unit vector, cross product and exact componentwise
 * equality. The == operator, != and Equals all share one rule, and GetHashCode mixes the
 * components the same way Point3D does.
 */
using System.Runtime.Serialization;

namespace Nordator.Framework.Common.Math.Tensors
{
    [DataContract]
    public class Vector3D
    {
        [DataMember] public double X { get; set; }
        [DataMember] public double Y { get; set; }
        [DataMember] public double Z { get; set; }

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Length
        {
            get { return System.Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public Vector3D Normalized
        {
            // Each component is divided by Length. For example, (3,0,4) has Length 5 and gives
            // (0.6,0,0.8); a zero vector gives NaN components.
            get { return new Vector3D(X / Length, Y / Length, Z / Length); }
        }

        public Vector3D Cross(Vector3D other)
        {
            // Standard cross product: (1,0,0) x (0,1,0) gives (0,0,1).
            return new Vector3D(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        }

        public static bool operator ==(Vector3D a, Vector3D b)
        {
            // Two null references compare equal. When exactly one side is null the result is
            // unequal, and no component is read.
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3D a, Vector3D b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // An obj that is not a Vector3D becomes null, and since this is not null, the result
            // is false.
            return this == obj as Vector3D;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode() * 31 ^ Z.GetHashCode() * 961;
        }
    }
}
