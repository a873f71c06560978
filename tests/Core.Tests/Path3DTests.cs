/*
 * Builds an L-shaped path that starts at (1,2,3) with its normal along z, then adds a line of 2
 * along x and a line of 3 along y. The tests check the derived points and tangent, and that moving
 * the path to the origin returns a new path.
 */
using Nordator.Framework.Common.Geometry;
using Nordator.Framework.Common.Math.Tensors;
using Xunit;

namespace Core.Tests
{
    public class Path3DTests
    {
        static Path3D LPath()
        {
            var path = new Path3D(new Pivot3DNormal(new Point3D(1, 2, 3), new Vector3D(0, 0, 1), new Vector3D(1, 0, 0)));
            path.Add(new Line { Direction = new Vector3D(2, 0, 0), Normal = new Vector3D(0, 0, 1) });
            path.Add(new Line { Direction = new Vector3D(0, 3, 0), Normal = new Vector3D(0, 0, 1) });
            return path;
        }

        [Fact]
        public void PivotsSumTheCurveDirections()
        {
            var path = LPath();
            // Three points: the start pivot plus one point per added line.
            Assert.Equal(3u, path.PointCount);
            // (1,2,3) + (2,0,0) = (3,2,3); adding (0,3,0) gives (3,5,3).
            Assert.Equal(new Point3D(3, 2, 3), path.GetPointAt(1));
            Assert.Equal(new Point3D(3, 5, 3), path.GetPointAt(2));
            // The tangent at the last pivot is the second line's direction (0,3,0) scaled to unit
            // length.
            Assert.Equal(new Vector3D(0, 1, 0), ((Pivot3DNormal)path.GetPivotAt(2)).Tangent);
        }

        [Fact]
        public void TransformToOriginMovesTheStartAndKeepsTheOriginal()
        {
            var path = LPath();
            // Transform returns a separate path that starts at the origin. The original keeps its
            // start, and Equals compares by value, so a freshly built L path equals it.
            var moved = path.Transform(path.GetMatrixToOrigin());

            Assert.Equal(new Point3D(0, 0, 0), moved.GetPointAt(0));
            Assert.Equal(new Point3D(2, 0, 0), moved.GetPointAt(1));
            Assert.Equal(new Point3D(1, 2, 3), path.GetPointAt(0));
            Assert.False(moved.Equals(path));
            Assert.True(LPath().Equals(path));
        }
    }
}
