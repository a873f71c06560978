/*
 * Holds curves chained end to end from a start pivot and exposes them as an IList<Curve> by
 * passing each list member to a private list. Each pivot after the start is worked out on demand
 * by walking the curves. Its location moves forward by each curve's direction, and its orientation
 * comes from that curve's end normal and tangent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Nordator.Framework.Common.Math.Tensors;

namespace Nordator.Framework.Common.Geometry
{
    [DataContract]
    public class Path3D : IList<Curve>, ITransformable<Path3D>
    {
        [DataMember] public IPivotNormal StartPivot { get; set; }

        /// <summary>
        /// Backing store for all list operations; curve k joins pivot k to pivot k+1.
        /// </summary>
        private readonly IList<Curve> _curves = new List<Curve>();

        internal Path3D()
        {
        }

        public Path3D(IPivotNormal startPivot)
        {
            StartPivot = startPivot;
        }

        public uint PointCount
        {
            // A path of n curves has n+1 pivots, so three curves give four points and an empty
            // path still has its start point.
            get { return (uint) (_curves.Count + 1); }
        }

        public IEnumerator<Curve> GetEnumerator()
        {
            return _curves.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(Curve item)
        {
            _curves.Add(item);
        }

        public void Clear()
        {
            _curves.Clear();
        }

        public bool Contains(Curve item)
        {
            return _curves.Contains(item);
        }

        public void CopyTo(Curve[] array, int arrayIndex)
        {
            _curves.CopyTo(array, arrayIndex);
        }

        public bool Remove(Curve item)
        {
            return _curves.Remove(item);
        }

        public int Count
        {
            get { return _curves.Count; }
        }

        public bool IsReadOnly
        {
            get { return _curves.IsReadOnly; }
        }

        public int IndexOf(Curve item)
        {
            return _curves.IndexOf(item);
        }

        public void Insert(int index, Curve item)
        {
            _curves.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _curves.RemoveAt(index);
        }

        public Curve this[int index]
        {
            get { return _curves[index]; }
            set { _curves[index] = value; }
        }

        public Path3D Transform(Matrix3D matrix)
        {
            // Builds a new path instead of changing this one. StartPivot must be set first,
            // because the internal constructor leaves it null.
            var path = new Path3D(StartPivot.Transform(matrix));

            for (int index = 0; index < Count; index++)
            {
                path.Add(this[index].Transform(matrix));
            }

            return path;
        }

        public Point3D GetPointAt(int index)
        {
            return GetPivotAt(index).Location;
        }

        public IPivotNormal GetPivotAt(int index)
        {
            if (index == 0)
            {
                return StartPivot;
            }

            // Recursive: pivot k is pivot k-1's location plus curve k-1's direction, so index 2
            // gives the start location plus the directions of curves 0 and 1. Normal and tangent
            // are read at parameter 1, the curve's end. Valid indexes run from 0 to Count.
            return new Pivot3DNormal(GetPivotAt(index - 1).Location + _curves[index - 1].GetDirection(),
                                     _curves[index - 1].GetNormal(1),
                                     _curves[index - 1].GetTangent(1));
        }

        public Matrix3D GetMatrixToOrigin()
        {
            return StartPivot.CalculateMatrixToOrigin();
        }

        public override bool Equals(object obj)
        {
            var path = obj as Path3D;

            // Cheap checks come first: the type, the curve count, then the start pivot.
            if (path == null || path.Count != Count || !path.GetPivotAt(0).Equals(GetPivotAt(0)))
            {
                return false;
            }

            for (int i = 0; i < Count; i++)
            {
                // Curves are compared in order, so the same curves in a different order make the
                // paths unequal.
                if (!path[i].Equals(this[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
