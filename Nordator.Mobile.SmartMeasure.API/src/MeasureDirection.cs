using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Framework.Translation;
using Xamarin;

namespace Nordator.Mobile.SmartMeasure.API
{
	/// <summary>
	/// Specifies the possible Directions
	/// </summary>
	public enum MeasureDirection
	{
		/// <summary>
		/// None means the tilt was 0 or fell exactly on a band edge.
		/// </summary>
		None = 0,

		Front = 1,

		Back = 2,

		Up = 3,

		Down = 4

	}
}
