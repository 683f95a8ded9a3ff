using System;
using System.Reflection;
using Microsoft.Win32;

namespace anyPDF.Tools
{
    /// <summary>
    /// Checks how Windows is set up for this program.
    /// </summary>
    public static class SystemChecker
    {
        /// <summary>
        /// True when the open command of the .pdf handler in the registry runs this program; the
        /// user's own choice comes before the machine's. Any failure gives false.
        /// </summary>
        public static bool IAmTheDefaultProgram()
        {
            try
            {
                string progId = null;
                using (RegistryKey userChoice = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\UserChoice"))
                {
                    progId = userChoice?.GetValue("ProgId") as string;
                }
                if (string.IsNullOrEmpty(progId))
                {
                    using (RegistryKey extension = Registry.ClassesRoot.OpenSubKey(".pdf"))
                    {
                        progId = extension?.GetValue(null) as string;
                    }
                }
                if (string.IsNullOrEmpty(progId)) return false;

                string command;
                using (RegistryKey openCommand = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command"))
                {
                    command = openCommand?.GetValue(null) as string;
                }
                if (string.IsNullOrEmpty(command)) return false;

                // The command is the executable, quoted or not, followed by its arguments,
                // e.g. "C:\Program Files\App\App.exe" "%1".
                string executable = command.Trim().TrimStart('"');
                int end = executable.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                if (end < 0) return false;
                executable = executable.Substring(0, end + ".exe".Length);

                return string.Equals(executable, Assembly.GetEntryAssembly().Location, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
