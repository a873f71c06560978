


/*
 * Supplies the active language id, its code, and translations looked up by key.
 */
namespace Nordator.Framework.Translation
{
    public interface ILanguageSource
    {
        string CurrentLanguageId { get; }

        string CurrentLanguageCode { get; }

        string GetTranslationForKey(string key);

    }
}
