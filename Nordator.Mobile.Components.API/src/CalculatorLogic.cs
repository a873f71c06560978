/*
 * Holds a calculator's expression text, edits it one key character at a time, and re-validates
 * after the constructor and every edit. OutValue evaluates only when that validation passed, so
 * callers check CanBeAccepted first.
 */
using System;

namespace Nordator.Mobile.Components.API
{
    public class CalculatorLogic
    {
        /// <summary>
        /// While true, a typed digit replaces the whole value instead of being appended.
        /// </summary>
        bool _isFirstEdit = true;

        public CalculatorLogic(string value)
        {
            if (value == null)
                value = string.Empty;

            Value = value;
            CanBeAccepted = ArithmeticEvaluator.Validate(Value);
        }

        public string Value { get; set; }
        public string OutValue
        {
            get
            {
                if (CanBeAccepted)
                {
                    // Turns commas into periods, so a culture that writes a comma decimal
                    // separator still yields a period.
                    return ArithmeticEvaluator.Evaluate(Value).ToString().Replace(',', '.');
                }
                else
                    throw new Exception("CanBeAccepted has to be checked first.");
            }
        }
        public bool CanBeAccepted { get; internal set; }

        public void Add(char c)
        {
            // '<' drops the last character; on an empty value it does nothing.
            if (c == '<' && Value.Length > 0)
                Value = Value.Substring(0, Value.Length - 1);

            if (c == 'X')
                Value = string.Empty;

            if ("1234567890".Contains(c.ToString()))
            {
                if (_isFirstEdit)
                    Value = c.ToString();
                else
                    Value += c.ToString();
            }

            if ("+-*/.".Contains(c.ToString()))
                Value += c.ToString();

            // Cleared after any key, even an unrecognized one, so only the first key can replace
            // the value.
            _isFirstEdit = false;

            CanBeAccepted = ArithmeticEvaluator.Validate(Value);
        }
    }
}
