/*
 * Mutable data holder with a name and two unvalidated float measurements.
 */
namespace Nordator.Mobile.SmartMeasure.API
{
	public class ResizableObjectData
	{
		public ResizableObjectData()
		{
		}

		public string Name { get; set; }
		public float EdgeInset { get; set; }
		public float Dimension { get; set; }
	}
}
