/*
 * Contract for a sketch shape: its color, text and text size, the size of its handle circles, its
 * point list, a handle toggle, and Redraw and two-point Refresh methods.
 */
namespace Nordator.Mobile.Components.Droid
{
	using Android.Graphics;
	using System.Collections.Generic;

	/// <summary>
	/// Sketch object interface.
	/// </summary>
	public interface ISketchObject
	{
		bool drawHandles { get; set; }

		float circleSize { get; set; }

		Color color { get; set; }

		float textSize { get; set; }

		string text { get; set; }

		List<PointF> coords { get; set; }

		void Redraw();

		void Refresh(PointF point1, PointF point2);
	}
}
