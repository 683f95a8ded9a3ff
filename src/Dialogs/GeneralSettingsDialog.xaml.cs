using anyPDF.Models;
using anyPDF.Tools;
using System;
using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Edits the language and the automatic updates on a copy of the given settings, so the caller
    /// can compare the old values with the returned ones.
    /// </summary>
    public partial class GeneralSettingsDialog : Window
    {
        private GeneralSettings generalSettings;

        public GeneralSettings GeneralSettings
        {
            get { return generalSettings; }
        }

        public GeneralSettingsDialog(GeneralSettings currentSettings)
        {
            InitializeComponent();
            generalSettings = new GeneralSettings()
            {
                SelectedLanguage = currentSettings.SelectedLanguage,
                AutomaticUpdates = currentSettings.AutomaticUpdates,
            };
            languageComboBox.ItemsSource = Enum.GetValues(typeof(AvailableLanguages));
            DataContext = generalSettings;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
