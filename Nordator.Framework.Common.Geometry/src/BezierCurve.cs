/*
 * Declares an abstract curve type that adds no members to Curve.
 */
namespace Nordator.Framework.Common.Geometry
{
    public abstract class BezierCurve:Curve
    {
    }
}
