/*
 * Tests translation lookup through Source, an in-memory ILanguageSource that returns the stored
 * entry for a key or the key itself. Tx takes a text, optionally two numeric parts of an ID, and
 * values for the #1, #2 placeholders.
 */
using System.Collections.Generic;
using Nordator.Framework.Translation;
using Xunit;

namespace Core.Tests
{
    public class TranslationTests
    {
        class Source : ILanguageSource
        {
            public string CurrentLanguageId { get; set; }
            public string CurrentLanguageCode { get { return CurrentLanguageId; } }
            public Dictionary<string, string> Entries = new Dictionary<string, string>();

            public string GetTranslationForKey(string key)
            {
                string value;
                return Entries.TryGetValue(key, out value) ? value : key;
            }
        }

        [Fact]
        public void TxTranslatesByIdAndFillsPlaceholders()
        {
            var source = new Source { CurrentLanguageId = "en_GB" };
            // The two ID parts 500 and 485 form the lookup key "500.485"; the second entry is
            // keyed by text instead.
            source.Entries["500.485"] = "Position #1 of #2";
            source.Entries["Warnung #1"] = "Warning #1";
            var tx = GlobalTranslation.GetInstance(source);

            // GetInstance hands back the same object on the second call.
            Assert.Same(tx, GlobalTranslation.GetInstance(source));
            // The ID entry supplies the text, and "3" and "7" replace #1 and #2.
            Assert.Equal("Position 3 of 7", tx.Tx("Position #1 von #2", 500, 485, "3", "7"));
            // The ID 500.1 has no entry, so the input text is used, and the null value leaves #1
            // in place.
            Assert.Equal("Fehlt #1", tx.Tx("Fehlt #1", 500, 1, null));
            Assert.Equal("Warning 5", tx.Tx("Warnung #1", "5"));
            Assert.Equal("Ja", tx.Tx("Ja"));
        }

        [Fact]
        public void GermanReturnsTheInputText()
        {
            var source = new Source { CurrentLanguageId = "de_DE" };
            source.Entries["1.1"] = "Window";
            // For de_DE the input text is used even though 1.1 has an entry; only the placeholder
            // is filled.
            Assert.Equal("Fenster 2", new Translation(source).Tx("Fenster #1", 1, 1, "2"));
        }
    }
}
