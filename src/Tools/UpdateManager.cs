using System;
using System.Net.Http;
using System.Reflection;
using anyPDF.Properties;
using anyPDF.Services;

namespace anyPDF.Tools
{
    /// <summary>
    /// Checks at start whether the update address offers a newer version than the running one.
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>
        /// How long the check may take, so that start-up does not hang on it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Only while automatic updates are on: tells the user when a newer version is found, or
        /// that the check failed; says nothing when this version is the newest.
        /// </summary>
        public static void Manage()
        {
            if (!DataStorage.GetAutomaticUpdates()) return;

            bool newerVersionFound;
            try
            {
                newerVersionFound = IsNewerVersionAvailable(Settings.Default.UpdateAddress, Assembly.GetExecutingAssembly().GetName().Version);
            }
            catch (Exception)
            {
                DialogService.OpenFeedbackDialog(Language.Instance["AutoUpdatesUpdateFailed"]);
                return;
            }

            if (newerVersionFound)
            {
                DialogService.OpenFeedbackDialog(Language.Instance["AutoUpdatesUpdateFound"]);
            }
        }

        /// <summary>
        /// Reads the version string served at updateAddress and says whether it is newer than
        /// currentVersion. Throws when the address cannot be read or its content is not a version.
        /// </summary>
        public static bool IsNewerVersionAvailable(string updateAddress, Version currentVersion)
        {
            using (HttpClient client = new HttpClient())
            {
                client.Timeout = Timeout;
                string content = client.GetStringAsync(updateAddress).GetAwaiter().GetResult();
                Version newestVersion = Version.Parse(content.Trim());
                return newestVersion > currentVersion;
            }
        }
    }
}
