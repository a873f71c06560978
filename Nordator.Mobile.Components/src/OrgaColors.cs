/*
 * Each getter builds a new RGBColor from fixed channel values through the three-argument
 * constructor, so it is opaque. Every read therefore returns a separate instance, and two reads of
 * the same colour are not the same reference.
 */
namespace Nordator.Mobile.Components
{
	/// <summary>
	/// The organisation's palette; apps derive their role colours from it.
	/// </summary>
	public class OrgaColors
	{
		public static RGBColor Orange { get { return new RGBColor(236, 102, 8); } }
		public static RGBColor Red { get { return new RGBColor(215, 25, 32); } }
		public static RGBColor LightBlue { get { return new RGBColor(0, 153, 214); } }
		public static RGBColor Grey { get { return new RGBColor(128, 128, 128); } }
		public static RGBColor LightGrey { get { return new RGBColor(200, 200, 200); } }
		public static RGBColor LightestGrey { get { return new RGBColor(230, 230, 230); } }
		public static RGBColor White { get { return new RGBColor(255, 255, 255); } }
		public static RGBColor Black { get { return new RGBColor(0, 0, 0); } }
	}
}
