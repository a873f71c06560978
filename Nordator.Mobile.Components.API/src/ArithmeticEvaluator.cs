/*
 * Parses and computes in one pass by recursive descent, with all three methods advancing one
 * shared position. Sum handles + and -, calling Product for * and /, which in turn calls Number
 * for signed literals. Both loops fold to the left, so "8-2-1" gives 5. Spaces and parentheses are
 * rejected.
 */
using System;
using System.Globalization;

namespace Nordator.Mobile.Components.API
{
    /// <summary>
    /// Evaluates the keypad's expressions: decimal numbers with '.', the operators + - * / with the
    /// usual precedence, and a sign in front of a number. A result that is no finite number (a division
    /// by zero) is not valid.
    /// </summary>
    public static class ArithmeticEvaluator
    {
        public static bool Validate(string expression)
        {
            try
            {
                // Double division by zero doesn't throw: 1/0 gives Infinity and 0/0 gives NaN, so
                // the result itself has to be checked here.
                double result = Evaluate(expression);
                return !double.IsNaN(result) && !double.IsInfinity(result);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static double Evaluate(string expression)
        {
            int pos = 0;
            // A null expression parses as empty, and Number rejects it with "No number at 0"
            // before the indexer below is reached.
            double result = Sum(expression ?? string.Empty, ref pos);
            // Any unread character ends the parse. For example, "1 +2" stops at the space with
            // "Unexpected ' ' at 1".
            if (pos != (expression ?? string.Empty).Length)
                throw new FormatException("Unexpected '" + expression[pos] + "' at " + pos);
            return result;
        }

        static double Sum(string s, ref int pos)
        {
            double value = Product(s, ref pos);
            // Trace for "2+3*4": Product returns 2, then '+' is read and Product computes 3*4=12,
            // so the result is 14.
            while (pos < s.Length && (s[pos] == '+' || s[pos] == '-'))
            {
                char op = s[pos++];
                double right = Product(s, ref pos);
                value = op == '+' ? value + right : value - right;
            }
            return value;
        }

        static double Product(string s, ref int pos)
        {
            double value = Number(s, ref pos);
            while (pos < s.Length && (s[pos] == '*' || s[pos] == '/'))
            {
                char op = s[pos++];
                double right = Number(s, ref pos);
                value = op == '*' ? value * right : value / right;
            }
            return value;
        }

        static double Number(string s, ref int pos)
        {
            int start = pos;
            // At most one sign is taken, so "2*-3" gives -6 and "1--2" gives 3, but "--2" fails.
            if (pos < s.Length && (s[pos] == '-' || s[pos] == '+'))
                pos++;
            // Digits and dots are taken greedily, so a run such as "1.2.3" is consumed whole and
            // left for TryParse to reject.
            while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.'))
                pos++;
            double value;
            // InvariantCulture makes '.' the decimal point regardless of the device language.
            if (!double.TryParse(s.Substring(start, pos - start), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
                throw new FormatException("No number at " + start);
            return value;
        }
    }
}
