/*
 * Models a straight curve as a direction vector plus a fixed normal, both serialized as data
 * members. Tangent, normal and direction do not depend on the parameter. Transforming a line
 * returns a new line with both vectors multiplied by the matrix.
 */
using System.Runtime.Serialization;
using Nordator.Framework.Common.Math.Tensors;

namespace Nordator.Framework.Common.Geometry
{
    [DataContract]
    public class Line : Curve
    {
        [DataMember]
        public Vector3D Normal { get; set; }

        [DataMember]
        public Vector3D Direction { get; set; }

        public override Vector3D GetTangent(double parameter)
        {
            // The tangent is the direction scaled to unit length, and it is the same for every
            // parameter.
            return Direction.Normalized;
        }

        public override Vector3D GetNormal(double parameter)
        {
            return Normal;
        }

        public override Vector3D GetDirection()
        {
            return Direction;
        }

        public override bool Equals(object obj)
        {
            var line = obj as Line;

            if (line == null)
            {
                return false;
            }

            return (line.Direction == Direction && line.Normal == Normal);
        }

        public override Curve Transform(Matrix3D matrix)
        {
            return new Line
            {
                Direction = matrix*Direction,
                Normal = matrix*Normal
            };
        }

        public override int GetHashCode()
        {
            // Hashes the same pair that Equals compares, so equal lines get equal hash codes.
            return System.Tuple.Create(Direction, Normal).GetHashCode();
        }
    }
}
