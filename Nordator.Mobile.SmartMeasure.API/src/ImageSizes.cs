namespace Nordator.Mobile.SmartMeasure.API
{
	/// <summary>
	/// Defines the possible Image Sizes
	/// </summary>
	public enum ImageSizes
	{
		Original,

		Small,

		Medium,

		Big
	}
}
