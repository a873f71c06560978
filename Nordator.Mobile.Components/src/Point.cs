/*
 * Generic two-coordinate point whose arithmetic and equality operators work one coordinate at a
 * time for any T. Each operator calls one of the private helpers, which cast to dynamic so that
 * the matching operator of T is chosen at runtime; a T without that operator compiles but throws
 * when the operator runs. The overloads that take a single T apply that value to both coordinates.
 * Each operator builds a new point and leaves its operands unchanged.
 */
using System;

namespace Nordator.Mobile.Components
{
	public class Point<T>
	{
		public Point(T x, T y)
		{
			X = x;
			Y = y;
		}

		public T X { get; set; }
		public T Y { get; set; }

		/// <summary>
		/// Both operands must be non-null, since their coordinates are read directly.
		/// </summary>
		public static bool operator ==(Point<T> left, Point<T> right)
		{
			return compare(left.X, right.X) && compare(left.Y, right.Y);
		}

		public static bool operator !=(Point<T> left, Point<T> right)
		{
			return !(left == right);
		}

		public static Point<T> operator +(Point<T> left, Point<T> right)
		{
			return new Point<T> (sum(left.X, right.X), sum(left.Y, right.Y));
		}

		public static Point<T> operator +(Point<T> left, T right)
		{
			return new Point<T> (sum(left.X, right), sum(left.Y, right));
		}

		public static Point<T> operator -(Point<T> left, Point<T> right)
		{
			return new Point<T> (diff(left.X, right.X), diff(left.Y, right.Y));
		}

		public static Point<T> operator -(Point<T> left, T right)
		{
			return new Point<T> (diff(left.X, right), diff(left.Y, right));
		}

		public static Point<T> operator *(Point<T> left, Point<T> right)
		{
			return new Point<T> (multiply(left.X, right.X), multiply(left.Y, right.Y));
		}

		/// <summary>
		/// Scales both axes alike: (2, 3) * 4 gives (8, 12).
		/// </summary>
		public static Point<T> operator *(Point<T> left, T right)
		{
			return new Point<T> (multiply(left.X, right), multiply(left.Y, right));
		}

		public static Point<T> operator /(Point<T> left, Point<T> right)
		{
			return new Point<T> (div(left.X, right.X), div(left.Y, right.Y));
		}

		/// <summary>
		/// For integer T each axis truncates: (7, 5) / 2 gives (3, 2).
		/// </summary>
		public static Point<T> operator /(Point<T> left, T right)
		{
			return new Point<T> (div(left.X, right), div(left.Y, right));
		}

		#region Overrides
		public override bool Equals(object obj)
		{
			if (!(obj is Point<T>))
				return false;
			var point = (Point<T>)obj;
			// The runtime types must also match exactly, so an instance of a subclass never equals
			// a plain Point<T>.
			return point == this && point.GetType().Equals(this.GetType());
		}

		public override string ToString()
		{
			return string.Format("[Point: X={0}, Y={1}]", X, Y);
		}
		#endregion

		#region Private Methods
		private static bool compare(T value1, T value2)
		{
			// For reference types without their own == this falls back to reference equality.
			return value1 == (dynamic)value2;
		}

		private static T sum(T value1, T value2)
		{
			return (dynamic)value1 + (dynamic)value2;
		}

		private static T diff(T value1, T value2)
		{
			return (dynamic)value1 - (dynamic)value2;
		}

		private static T multiply(T value1, T value2)
		{
			return (dynamic)value1 * (dynamic)value2;
		}

		private static T div(T value1, T value2)
		{
			return (dynamic)value1 / (dynamic)value2;
		}
		#endregion
	}
}
