/*
 * Holds colour channels that are set once by a constructor and stored without range checks. The
 * three-argument form sets alpha to 255.
 */
namespace Nordator.Mobile.Components
{
	public class RGBColor
	{
		public RGBColor(int r, int g, int b)
			: this(r, g, b, 255)
		{
		}

		public RGBColor(int r, int g, int b, int a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public int R { get; }
		public int G { get; }
		public int B { get; }
		public int A { get; }
	}
}
