/*
 * Writes settings through DataStorage's static calls and reads them back: the language, the
 * automatic-updates switch and the list of opened documents. It also checks that Language returns
 * the translated strings for the culture it is switched to. A final fact scans the view-model
 * sources for every string key they look up and expects each to have text.
 */
using anyPDF.Tools;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace anyPDF.Tests
{
    /// <summary>
    /// The settings kept in SQLite, and the interface language read from Strings.
    /// </summary>
    public class DataStorageTests
    {
        [Fact]
        public void Language_IsStoredAndReadBack()
        {
            // Two different languages are stored in turn, so the second read shows that a later
            // Set replaces the earlier one.
            DataStorage.SetLanguage(AvailableLanguages.Español);
            Assert.True(DataStorage.IsLanguageStored());
            Assert.Equal(AvailableLanguages.Español, DataStorage.GetLanguage());

            DataStorage.SetLanguage(AvailableLanguages.Deutsch);
            Assert.Equal(AvailableLanguages.Deutsch, DataStorage.GetLanguage());
        }

        [Fact]
        public void AutomaticUpdates_AreOnUntilTurnedOff()
        {
            // The switch is expected to read as on before this fact writes it. It is left set to
            // true, which puts it back in the state this first assert expects.
            Assert.True(DataStorage.GetAutomaticUpdates());
            DataStorage.SetAutomaticUpdates(false);
            Assert.False(DataStorage.GetAutomaticUpdates());
            DataStorage.SetAutomaticUpdates(true);
            Assert.True(DataStorage.GetAutomaticUpdates());
        }

        [Fact]
        public void OpenedDocumentsPaths_AreReplacedAsAWhole()
        {
            // The second call passes a single path, and only that path is expected back, so an
            // update replaces the stored list instead of adding to it.
            DataStorage.UpdateOpenedDocumentsPaths(new List<string>() { "/a.pdf", "/b.pdf" });
            DataStorage.UpdateOpenedDocumentsPaths(new List<string>() { "/c.pdf" });

            Assert.Equal(new[] { "/c.pdf" }, DataStorage.GetOpenedDocumentsPaths());
        }

        [Fact]
        public void LanguageChange_LooksUpTheStringsOfThatLanguage()
        {
            // Language.Instance is shared by every test. The finally block puts its culture back
            // to invariant even when an assert fails, so other tests read the default strings.
            try
            {
                Language.Change(AvailableLanguages.Deutsch);
                // Deutsch is expected to map to the culture named "de". Changing to an empty
                // language name is expected to fall back to the English "Yes".
                Assert.Equal("de", Language.Instance.CurrentCulture.Name);
                Assert.Equal("Ja", Language.Instance["WordYes"]);
                Language.Change(AvailableLanguages.Español);
                Assert.Equal("Sí", Language.Instance["WordYes"]);
                Language.Change("");
                Assert.Equal("Yes", Language.Instance["WordYes"]);
            }
            finally
            {
                Language.Instance.CurrentCulture = CultureInfo.InvariantCulture;
            }
        }

        [Fact]
        public void EveryKeyTheViewModelsRead_IsInStrings()
        {
            // Climbs five folders up from the test run's working directory to reach
            // src/ViewModels. GetFiles throws if the build output sits at any other depth.
            string viewModels = Path.Combine(Directory.GetCurrentDirectory(), "..", "..", "..", "..", "..", "src", "ViewModels");
            // The pattern only catches keys written literally as Language.Instance["Key"] with
            // word characters. Distinct makes each key checked once.
            var keys = Directory.GetFiles(viewModels, "*.cs")
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "Language\\.Instance\\[\"(\\w+)\"\\]"))
                .Select(match => match.Groups[1].Value)
                .Distinct()
                .ToList();

            // NotEmpty stops a wrong path or pattern from letting Assert.All pass with no keys.
            // Passing the key as the message names the missing one on failure.
            Assert.NotEmpty(keys);
            Assert.All(keys, key => Assert.False(string.IsNullOrEmpty(Language.Instance[key]), key));
        }
    }
}
