/*
 * Declares the serializable base of curves: each derived curve gives its tangent and normal at a
 * parameter, one overall direction, and its image under a Matrix3D.
 */
using System.Runtime.Serialization;
using Nordator.Framework.Common.Math.Tensors;

namespace Nordator.Framework.Common.Geometry
{
    [DataContract]
    public abstract class Curve : ITransformable<Curve>
    {
        public abstract Vector3D GetTangent(double parameter);
        public abstract Vector3D GetNormal(double parameter);
        public abstract Vector3D GetDirection();
        public abstract Curve Transform(Matrix3D matrix);
    }
}
