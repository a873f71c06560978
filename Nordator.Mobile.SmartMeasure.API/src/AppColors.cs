/*
 * Maps app color roles onto the inherited OrgaColors palette through static read-only properties,
 * so changing a role means editing one getter.
 */
namespace Nordator.Mobile.SmartMeasure.API
{
	using Nordator.Mobile.Components;

	public class AppColors : OrgaColors
	{
		public AppColors()
		{
		}

		public static RGBColor PrimaryColor
		{
			get
			{
				return OrgaColors.Orange;
			}
		}

		public static RGBColor ToolbarColor
		{
			get
			{
				return OrgaColors.LightGrey;
			}
		}

		public static RGBColor Background
		{
			get
			{
				return OrgaColors.LightestGrey;
			}
		}

		public static RGBColor WSArrowColor
		{
			get
			{
				return OrgaColors.LightBlue;
			}
		}

		/// <summary>
		/// Red, in contrast to the light blue that WSArrowColor returns.
		/// </summary>
		public static RGBColor WSDefaultArrowColor
		{
			get
			{
				return OrgaColors.Red;
			}
		}
	}
}
