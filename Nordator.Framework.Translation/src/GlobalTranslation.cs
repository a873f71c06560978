/*
 * Keeps one shared Translation and rebuilds it whenever GetInstance gets a different language
 * source. The static language properties read through it, so GetInstance must run first.
 */
namespace Nordator.Framework.Translation
{
    public static class GlobalTranslation
    {

        public static Translation Instance {get; private set;}

        public static Translation GetInstance(ILanguageSource languageSource)
        {
            // Sources are compared by reference, so a separate but equal source object still
            // builds a new Translation.
            if (Instance != null && Instance.LanguageSource == languageSource)
            {
                return Instance;
            }

            Instance = null;
            Instance = new Translation(languageSource);
            return Instance;
        }
        

            public static string CurrentLanguage 
            { 
               get { return Instance.CurrentLanguage;}
             }

            public static string CurrentRegionFormat
            { 
               get { return Instance.CurrentLanguageCode;}
            }

    }
}
