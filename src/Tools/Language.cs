/*
 * Serves localized strings from the Strings resources through a shared Language instance, whose
 * indexer looks up a key for CurrentCulture. The two Change overloads turn a locale name or an
 * AvailableLanguages value into a CultureInfo and set it on Instance. The setter then raises
 * PropertyChanged with an empty name, which tells listeners that every property, the indexer
 * included, has changed.
 */
using anyPDF.Resources;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace anyPDF.Tools
{
    public class Language : INotifyPropertyChanged
    {
        private readonly static Language instance = new Language();
        private readonly System.Resources.ResourceManager resourceManager;
        /// <summary>
        /// Null until a Change call. With a null culture, ResourceManager uses the current UI
        /// culture.
        /// </summary>
        private CultureInfo currentCulture;

        public Language()
        {
            resourceManager = Strings.ResourceManager;
        }

        public static Language Instance
        {
            get
            {
                return instance;
            }
        }

        public CultureInfo CurrentCulture
        {
            get { return currentCulture; }
            set
            {
                if (currentCulture != value)
                {
                    currentCulture = value;
                    OnPropertyChanged();
                }
            }
        }

        public string this[string key]
        {
            get
            {
                // Returns null when the key is not in the resources.
                return resourceManager.GetString(key, currentCulture);
            }
        }

        public static void Change(string locale)
        {
            // A null or blank locale falls back to English, and an unknown culture name makes the
            // CultureInfo constructor throw.
            if (string.IsNullOrWhiteSpace(locale))
            {
                locale = "en";
            }
            Instance.CurrentCulture = new CultureInfo(locale);

        }

        public static void Change(AvailableLanguages locale)
        {
            string cultureName = "en";
            // Any value not matched here keeps the "en" default.
            switch (locale)
            {
                case AvailableLanguages.English:
                    cultureName = "en";
                    break;
                case AvailableLanguages.Deutsch:
                    cultureName = "de";
                    break;
                case AvailableLanguages.Español:
                    cultureName = "es";
                    break;
            }
            Instance.CurrentCulture = new CultureInfo(cultureName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged()
        {
            // An empty property name means all properties changed, so bindings on the indexer
            // re-read their strings.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
