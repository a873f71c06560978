/*
 * A type that maps itself through a Matrix3D to a new T.
 */
using Nordator.Framework.Common.Math.Tensors;

namespace Nordator.Framework.Common.Geometry
{
    public interface ITransformable<T>
    {
        T Transform(Matrix3D matrix);
    }
}
