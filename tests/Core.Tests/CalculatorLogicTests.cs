/*
 * Tests the keypad calculator. Type builds a CalculatorLogic from a start value and feeds each
 * character through Add as a key press. Tests then read the typed text (Value), whether it can be
 * accepted, and the computed result (OutValue), and they also call ArithmeticEvaluator.Validate
 * directly.
 */
using Nordator.Mobile.Components.API;
using Xunit;

namespace Core.Tests
{
    public class CalculatorLogicTests
    {
        static CalculatorLogic Type(string start, string keys)
        {
            var calc = new CalculatorLogic(start);
            foreach (char c in keys)
                calc.Add(c);
            return calc;
        }

        [Fact]
        public void KeypadComputesWithPrecedenceAndDecimals()
        {
            // Typing a digit first replaces the start value 1200. Precedence gives 2 + 12 - 1.5 =
            // 12.5.
            var calc = Type("1200", "2+3*4-1.5");
            Assert.Equal("2+3*4-1.5", calc.Value);
            Assert.True(calc.CanBeAccepted);
            Assert.Equal("12.5", calc.OutValue);
        }

        [Fact]
        public void FirstOperatorAppendsToTheStartValue()
        {
            // An operator typed first continues from the start value: 1200 + 50 = 1250.
            Assert.Equal("1250", Type("1200", "+50").OutValue);
        }

        [Fact]
        public void BackspaceAndClearEditTheText()
        {
            var calc = Type("", "12+");
            // A trailing operator cannot be accepted; '<' removes the last character, so "12+"
            // becomes "12", and 'X' clears the text.
            Assert.False(calc.CanBeAccepted);
            calc.Add('<');
            Assert.Equal("12", calc.Value);
            Assert.True(calc.CanBeAccepted);
            calc.Add('X');
            Assert.Equal("", calc.Value);
            Assert.False(calc.CanBeAccepted);
            // With empty text, reading OutValue throws.
            Assert.Throws<System.Exception>(() => calc.OutValue);
        }

        [Fact]
        public void AZeroResultIsANumber()
        {
            Assert.Equal("0", Type("", "5-5").OutValue);
        }

        [Fact]
        public void ADivisionByZeroIsNotAccepted()
        {
            Assert.False(Type("", "1200/0").CanBeAccepted);
        }

        [Theory]
        [InlineData("3..1")]
        [InlineData("*2")]
        [InlineData("2//4")]
        public void MalformedExpressionsAreRefused(string text)
        {
            Assert.False(ArithmeticEvaluator.Validate(text));
        }
    }
}
