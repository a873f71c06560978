namespace Nordator.Mobile.Components
{
	/// <summary>
	/// A point with float coordinates, stored in sketch and wall-section XML, so it keeps a
	/// parameterless constructor for the serializer.
	/// </summary>
	public class PointF : Point<float>
	{
		public PointF() : base(0, 0)
		{
		}

		public PointF(float x, float y) : base(x, y)
		{
		}
	}
}
