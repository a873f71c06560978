/*
 * Names the two unit systems, inch and metric, for dimensions.
 */
namespace Nordator.Mobile.Components
{
	public enum DimensionUnit
	{
		Inch,
		Metric
	}
}
