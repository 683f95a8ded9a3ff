using System;
using System.Security.Cryptography;
using System.Text;

namespace anyPDF.Tools
{
    /// <summary>
    /// Keeps the fingerprint of this machine and user for the session.
    /// </summary>
    public static class UserManager
    {
        /// <summary>
        /// Computes this session's fingerprint, which error reports send as memberhash.
        /// </summary>
        public static void Manage()
        {
            Snitch.FingerPrint = CreateFingerPrint();
        }

        /// <summary>
        /// SHA-256 (lower-case hex) of the machine name, the user name and the user's profile path,
        /// so it is the same at every start on this machine for this user.
        /// </summary>
        private static string CreateFingerPrint()
        {
            string identity = Environment.MachineName + "|" + Environment.UserName + "|" + Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(identity));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// What error reports tell about this machine and user.
        /// </summary>
        public static class Snitch
        {
            /// <summary>
            /// Hash of this machine and user; null until Manage has run.
            /// </summary>
            public static string FingerPrint { get; internal set; }
        }
    }
}
