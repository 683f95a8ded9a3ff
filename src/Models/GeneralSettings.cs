/*
 * Holds the chosen interface language and whether updates run automatically. Both setters raise a
 * change notification on every assignment, so bound controls and any listener that saves settings
 * see each change as it happens.
 */
using anyPDF.Tools;
using System.ComponentModel;


namespace anyPDF.Models
{
    public class GeneralSettings : INotifyPropertyChanged
    {
        private AvailableLanguages selectedLanguage;
        private bool automaticUpdates;


        public AvailableLanguages SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                selectedLanguage = value;
                OnPropertyChanged("SelectedLanguage");
            }
        }
        public bool AutomaticUpdates
        {
            get { return automaticUpdates; }
            set
            {
                automaticUpdates = value;
                OnPropertyChanged("AutomaticUpdates");
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
