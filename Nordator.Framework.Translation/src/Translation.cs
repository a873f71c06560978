/*
 * Translates German source text through an ILanguageSource and then fills numbered placeholders.
 * If the current language id starts with "de", the input text is kept. Otherwise the source is
 * asked for a key, either "firstId.secondId" or the text itself. A result equal to the key counts
 * as missing, so the German text is used instead.
 */
using System;
using System.Globalization;



namespace Nordator.Framework.Translation
{
    
    public class Translation
    {

        public Translation(ILanguageSource languageSource)
        {
            if (languageSource == null)
            {
                throw new ArgumentNullException("languageSource");
            }

            LanguageSource = languageSource;
        }

        public ILanguageSource LanguageSource { get; private set; }


        public string CurrentLanguage
        {
            get
            {
                return LanguageSource.CurrentLanguageId;
            }
        }

        public string CurrentLanguageCode
        {
            get
            {
                return LanguageSource.CurrentLanguageCode;
            }
        }


        public string Tx(string inputText, int firstId, int secondId, params string[] values)
        {
            // With ids 12 and 3 the key is "12.3". CurrentLanguage needs at least two characters,
            // or Substring throws.
            string result = CurrentLanguage.Substring(0, 2).ToLower() == "de" ? inputText : Translate(inputText, Convert.ToString(firstId) + "." + Convert.ToString(secondId));

            return FillPlaceholders(result, values);
        }

        /// <summary>
        /// A text without ids is looked up under the German text itself.
        /// </summary>
        public string Tx(string inputText, params string[] values)
        {
            string result = CurrentLanguage.Substring(0, 2).ToLower() == "de" ? inputText : Translate(inputText, inputText);

            return FillPlaceholders(result, values);
        }

        static string FillPlaceholders(string result, string[] values)
        {
            if (values == null)
            {
                return result;
            }

            // Value i fills #(i+1), so the values "Anna" and "3" turn "#1 has #2" into "Anna has
            // 3".
            for (int i = 0; i < values.GetLength(0); i++)
            {
                string placeholder = "#" + (i + 1).ToString(CultureInfo.InvariantCulture);
                result = result.Replace(placeholder, values[i]);
            }

            return result;
        }


        /// <summary>
        /// Text longer than Max is cut to Max characters followed by "...", so "Hallo Welt" with
        /// Max 5 gives "Hallo...". A negative Max, or null or blank text, is returned unchanged.
        /// </summary>
        public static string ResizeText(string text, int Max)
        {
            if (Max < 0 || string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            if (text.Length > Max)
            {
                return text.Substring(0, Max) + "...";
            }

            return text;
        }

        private string Translate(string input, string id)
        {
            string result = LanguageSource.GetTranslationForKey(id);

            if (result != id)
            {
                return result;
            }

            return input;
        }
    }
}
