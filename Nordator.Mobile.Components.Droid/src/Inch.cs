namespace Nordator.Mobile.Components.Droid
{
    using System;

    /// <summary>
    /// A length in whole inches plus a fraction, to the nearest sixteenth of an inch.
    /// </summary>
    public class Inch
    {
        public Inch(float mm)
        {
            int sixteenths = (int)Math.Round(mm / 25.4f * 16, MidpointRounding.AwayFromZero);
            Number = sixteenths / 16;
            Numerator = Math.Abs(sixteenths % 16);
            Denominator = 16;
            ReduceFraction();
        }

        public int Number { get; set; }

        public int Numerator { get; set; }

        public int Denominator { get; set; }

        /// <summary>
        /// Brings the fraction to lowest terms, e.g. 4/16 to 1/4.
        /// </summary>
        public void ReduceFraction()
        {
            if (Numerator == 0 || Denominator == 0)
                return;
            int a = Numerator, b = Denominator;
            while (b != 0) { int t = a % b; a = b; b = t; }
            Numerator /= a;
            Denominator /= a;
        }

        public static Inch MmToInch(float mm)
        {
            return new Inch(mm);
        }

        public static float InchToMm(Inch inch)
        {
            return (inch.Number + (float)inch.Numerator / inch.Denominator) * 25.4f;
        }

        /// <summary>
        /// A proper fraction with a positive denominator, e.g. 3/8; 8/8 or 1/0 are refused.
        /// </summary>
        public bool Validate()
        {
            return Number >= 0 && Denominator > 0 && Numerator >= 0 && Numerator < Denominator;
        }

        /// <summary>
        /// For example 12 3/8" or 5".
        /// </summary>
        public override string ToString()
        {
            return Numerator == 0 ? Number + "\"" : Number + " " + Numerator + "/" + Denominator + "\"";
        }
    }
}
