using anyPDF.Tools;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security;
using System.Windows;

namespace ErrorHandling
{
    /// <summary>
    /// Collects failures and posts them to the error web service; every path swallows its own
    /// exceptions so reporting never throws back into the caller.
    /// </summary>
    public static class ErrorHandling
    {
        // ------- Error Logger -------------------------------

        /// <summary>
        /// logs errors in web DB
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        public static void LogError(Exception exception, string message, bool sendhome = true)
        {
            // needs to be in try block itself
            // otherwise no error will be explicitly visible
            try
            {
                // discard invalid exceptions

                if (exception == null) return;
                // Exceptions whose type matches an entry here are dropped without being reported.
                List<Type> ignoredExceptionTypes = new List<Type>();
                ignoredExceptionTypes.Add(typeof(KeyNotFoundException)); //caused by LookupResource via custom extension
                ignoredExceptionTypes.Add(typeof(ArgumentException)); //probably caused by LookupResource(key)

                foreach (Type ignoredException in ignoredExceptionTypes)
                {
                    // True when the thrown type is the ignored type itself or one of its
                    // subclasses, so the listed types and their descendants are skipped.
                    if (ignoredException.IsAssignableFrom(exception.GetType()))
                        return;
                }


                // --------------------------------------------
                // normal error logging

                if (sendhome)
                {
                    // Every value is sent as given; an entry that throws while being read aborts
                    // the report silently through the outer catch.
                    Dictionary<string, string> data = new Dictionary<string, string>()
                    {
                        { "error", exception.ToString() },
                        { "version", Assembly.GetExecutingAssembly().GetName().Version.ToString() },
                        { "name", Application.ResourceAssembly.GetName().Name },
                        { "memberhash", UserManager.Snitch.FingerPrint },
                    };

                    // Only reached when sendhome is true, which keeps the recursive call from
                    // log() from posting again.
                    log("https://errors.example/errorreportin.php", "anyPDF", data);

                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// sends data assoc array using POST-Request
        /// </summary>
        /// <param name="URI">Adress of File receiveing the data</param>
        /// <param name="table">Name of the Table</param>
        /// <param name="data">Assoc array containing data</param>
        private static void log(string URI, string table, Dictionary<string, string> data)
        {
            // Set process-wide, so it also affects every other request made through
            // ServicePointManager in this process.
            ServicePointManager.Expect100Continue = true;

            if (table != null)
            {
                // Skips the upload when the ping check fails.
                if (!HasInternetConnection()) return;

                try
                {
                    // Create the credentials for the error log access.
                    NetworkCredential myCred = new NetworkCredential("error_log_access", createPassword());

                    System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                    // The table name goes in the query string; the data goes in the body.
                    URI += "?m=" + table + "&";

                    string postData = "";

                    foreach (KeyValuePair<string, string> entry in data)
                    {
                        // Keys and values are URL-encoded, so '&', '=' and '+' in a value stay in it.
                        postData += WebUtility.UrlEncode(entry.Key) + "=" + WebUtility.UrlEncode(entry.Value) + "&";
                    }
                    // Drops the trailing separator, e.g. "a=1&b=2&" becomes "a=1&b=2"; an empty
                    // dictionary gives an empty body.
                    postData = postData.TrimEnd('&');

                    // URL encoding leaves only ASCII characters (others as their UTF-8 %XX bytes).
                    byte[] buffer = encoding.GetBytes(postData);

                    using (WebClient wc = new WebClient())
                    {
                        wc.Credentials = myCred;
                        wc.UploadData(URI, "POST", buffer);
                    }
                }
                catch (Exception x)
                {
                    // sendhome is false here, so a failed upload cannot trigger another upload and
                    // recurse.
                    LogError(x, x.Message + " bei | ErrorHandling->log()", false);
                }
            }
        }


        /// <summary>
        /// Replaces user directory to not submit username
        /// </summary>
        /// <param name="orgText">Original path</param>
        /// <returns>Filtered path</returns>
        private static string filteredExceptionText(string orgText)
        {
            // Takes the third segment of the profile path, e.g. "C:\Users\name" gives "name"; a
            // path with fewer than three segments throws.
            string username = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile).Split('\\')[2];
            orgText = orgText.Replace(username, "INT");
            return orgText;
        }


        /// <summary>
        /// Checks if the device has internet connection
        /// </summary>
        /// <returns>Internet connection state</returns>
        public static bool HasInternetConnection()
        {
            // True only when the ping is answered; a timeout or a thrown exception gives false.
            try
            {
                Ping myPing = new Ping();
                String host = "8.8.8.8";
                byte[] buffer = new byte[32];
                // Milliseconds, so the check can hold the calling thread for about a second.
                int timeout = 1000;
                PingOptions pingOptions = new PingOptions();
                return myPing.Send(host, timeout, buffer, pingOptions).Status == IPStatus.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Builds the password of the error log access
        /// </summary>
        /// <returns>password</returns>
        private static SecureString createPassword()
        {
            SecureString s = new SecureString();
            foreach (char c in "ERROR_LOG_PASSWORD")
            {
                s.AppendChar(c);
            }
            return s;

        }

    }
}
