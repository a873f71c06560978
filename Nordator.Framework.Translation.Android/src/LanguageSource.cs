using System;
using System.Collections.Generic;
using Android.Content.Res;
using Java.IO;
using Android.App;
using System.IO;
using Android.Content;

namespace Nordator.Framework.Translation.Android
{
    /**
     * Classe abstraite d'accès aux ressources de traduction
     */
    public abstract class LanguageSource : ILanguageSource
    {
        /**
         * Dictionnaire des traductions de la langue courante
         */
        Dictionary<string, string> Translations;
        /**
         * Dictonnaire des traductions de la langue par défaut
         */
        Dictionary<string, string> DefaultLanguageTranslations;

        protected Resources resources;

        /**
         * Constructeur
         * 
         * @param resources Ressources de l'application
         */
        public LanguageSource(Resources resources)
        {
            this.resources = resources;

            // For example "fr" and "FR" give "fr_FR". A locale with no country gives "fr_", and
            // that id is what GetStreamForLanguage receives.
            string languageId = resources.Configuration.Locale.Language + "_" + resources.Configuration.Locale.Country;

            CurrentLanguageId = languageId;
            // Dictionnaire de correspondance des traductions
            Translations = new Dictionary<string, string>();
            DefaultLanguageTranslations = new Dictionary<string, string>();


            // Chargement des traduction de la langue par défaut (anglais)
            using (Stream s_default_lang = GetStreamForLanguage("en"))
            {

                TextReader r_default_lang = new StreamReader(s_default_lang);
                // Lecture du flux
                string line;
                while ((line = r_default_lang.ReadLine()) != null)
                {
                    if (line.Length == 0)
                        continue;
                    // exemple de ligne : "[Key]=[translation]"
                    var splits = line.Split(new[] { '=' }, 2);
                    // stocke le couple Key,translation dans le dictionnaire
                    DefaultLanguageTranslations.Add(splits[0].Substring(1, splits[0].Length - 2), splits[1].Substring(1, splits[1].Length - 3));
                }
            }

            // Récupération du flux de la langue courante
            using (Stream s = GetStreamForLanguage(languageId))
            {
                // Récupération d'un texte depuis ce flux
                TextReader r = new StreamReader(s);
                // Lecture du flux
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    if (line.Length == 0)
                        continue;
                    // exemple de ligne : "[Key]=[translation]"
                    var splits = line.Split(new[] { '=' }, 2);
                    // stocke le couple Key,translation dans le dictionnaire
                    Translations.Add(splits[0].Substring(1, splits[0].Length - 2), splits[1].Substring(1, splits[1].Length - 3));
                }
            }
        }

        /**
         * Accesseur de la traduction d'une propriété donnée
         * 
         * @param key Propriété
         * @return Chaine de caractère de traduction de la propriété pour la langue courante
         */
        public string GetTranslationForKey(String key)
        {
            // si la propriété existe dans le disctionnaire de traduction de la langue courante
            if (Translations.ContainsKey(key))
                // retourne la valeur correspondant à la propiété demandée
                return Translations[key];

            // si la propriété existe dans le disctionnaire de traduction de la langue par défaut
            if (DefaultLanguageTranslations.ContainsKey(key))
                // retourne la valeur correspondant à la propiété demandée dans la langue par défaut
                return DefaultLanguageTranslations[key];

            // retourne la propriété telle quelle si elle n'est pas trouvée
            return key;
        }

        /// <summary>
        /// This is called from the base constructor, before a subclass constructor body has run, so
        /// an override must not rely on fields the subclass sets there. It must return a readable
        /// stream for "en" and for the current id.
        /// </summary>
        public abstract System.IO.Stream GetStreamForLanguage(string lang);
        #region ILanguageSource implementation

        public string CurrentLanguageId
        {
            get;
            // Only code in this assembly can change the id after construction. The loaded texts
            // stay those of the language read at construction.
            internal set;
        }

        public string CurrentLanguageCode
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        #endregion
    }
}
