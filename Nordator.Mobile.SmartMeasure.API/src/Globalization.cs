/*
 * Parses a float from text that uses either a dot or a comma as the decimal mark, by rewriting
 * both to the current culture's separator.
 */
using System;
using System.Globalization;

namespace Nordator.Mobile.SmartMeasure.API
{
    public static class Globalization
    {
        public static float floatParse(string str)
        {
            if (str == string.Empty)
            {
                return 0;
            }
            String sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // For example, under a culture whose separator is a comma, "1.5" becomes "1,5" before
            // parsing.
            str = str.Replace('.', sep[0]);
            str = str.Replace(',', sep[0]);
            return float.Parse(str);
        }
    }
}
