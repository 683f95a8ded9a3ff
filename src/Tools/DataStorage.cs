/*
 * Keeps the list of opened document paths and two settings, language and automatic updates, in a
 * SQLite file under the user's local application data folder. Every public method first calls
 * CreateDataBaseIfNotExists, so the file, both tables and a default automatic_updates row exist
 * before any query runs. Each operation opens its own connection through GetDataBaseConnection and
 * disposes it when done. Settings are name/value text rows, and each setter deletes the old row
 * before inserting the new one. The getters fall back to English and true when a row is missing or
 * its text does not parse.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using anyPDF.Resources;

namespace anyPDF.Tools
{
    public class DataStorage
    {
        /// <summary>
        /// Returns the path of every row in documents, or an empty list when the table has no rows;
        /// the query has no ORDER BY, so the order is whatever SQLite returns.
        /// </summary>
        public static List<string> GetOpenedDocumentsPaths()
        {
            // Runs before the SELECT so that on first use the documents table exists and the query
            // does not fail.
            CreateDataBaseIfNotExists();
            List<string> openedFilePaths = new List<string>();
            using (SQLiteConnection connection = GetDataBaseConnection())
            using (SQLiteCommand command = new SQLiteCommand("SELECT * FROM documents", connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    openedFilePaths.Add(reader["path"].ToString());
                }
            };
            return openedFilePaths;
        }

        /// <summary>
        /// Replaces the stored list as a whole: all rows are deleted, then each given path is
        /// inserted. Because path is the primary key, a duplicate in the list makes the second
        /// insert throw, and by then the old rows are already gone.
        /// </summary>
        public static void UpdateOpenedDocumentsPaths(List<string> documentsPaths)
        {
            CreateDataBaseIfNotExists();
            DeleteOpenedDocumentsPaths();
            SaveOpenedDocumentsPaths(documentsPaths);
        }

        /// <summary>
        /// True only when a language row exists and its value parses case-insensitively to an
        /// AvailableLanguages member. A fresh database has no language row, so this stays false
        /// until SetLanguage is called.
        /// </summary>
        public static bool IsLanguageStored()
        {
            CreateDataBaseIfNotExists();
            string language = GetLanguageQuery();
            if (language != null)
            {
                bool canParse = Enum.TryParse(language, true, out AvailableLanguages _);
                if (canParse)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Starts from English and replaces it only with a value that parses; for example, a stored
        /// "deutsch" yields Deutsch because ignoreCase is true, while a missing or unknown value
        /// leaves English.
        /// </summary>
        public static AvailableLanguages GetLanguage()
        {
            CreateDataBaseIfNotExists();
            AvailableLanguages language = AvailableLanguages.English;
            string languageString = GetLanguageQuery();
            if (languageString != null)
            {
                bool canParse = Enum.TryParse(languageString, true, out AvailableLanguages parsedLanguage);
                if (canParse)
                    language = parsedLanguage;
            }
            return language;
        }

        public static void SetLanguage(AvailableLanguages language)
        {
            CreateDataBaseIfNotExists();
            using (SQLiteConnection conn = GetDataBaseConnection())
            {
                // The old row is deleted first because name is the primary key, so inserting a
                // second "language" row would break that constraint.
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM settings WHERE name = @name", conn))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@name", "language"));
                    cmd.ExecuteNonQuery();
                }
                using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO settings (name, value) VALUES (@name, @value)", conn))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@name", "language"));
                    cmd.Parameters.Add(new SQLiteParameter("@value", language));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the value of the first matching row, or null when there is none. The loop
        /// returns during its first pass, so it acts as an if, and the primary key allows at most
        /// one row.
        /// </summary>
        private static string GetLanguageQuery()
        {
            using (SQLiteConnection conn = GetDataBaseConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM settings WHERE name = @name", conn))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@name", "language"));
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            return reader["value"].ToString();
                        }
                        return null;
                    }
                }
            }
        }

        public static bool GetAutomaticUpdates()
        {
            CreateDataBaseIfNotExists();
            // True is the default when the row is missing or its text is not "true" or "false" in
            // any letter case.
            bool automaticUpdates = true;
            string string_automaticUpdates = GetAutomaticUpdatesQuery();
            if (string_automaticUpdates != null)
            {
                bool canParse = bool.TryParse(string_automaticUpdates, out bool parsedAutomaticUpdates);
                if (canParse)
                    automaticUpdates = parsedAutomaticUpdates;
            }
            return automaticUpdates;
        }

        public static void SetAutomaticUpdates(bool automaticUpdates)
        {
            CreateDataBaseIfNotExists();
            using (SQLiteConnection conn = GetDataBaseConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM settings WHERE name = @name", conn))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@name", "automatic_updates"));
                    cmd.ExecuteNonQuery();
                }
                using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO settings (name, value) VALUES (@name, @value)", conn))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@name", "automatic_updates"));
                    // Stored as "True" or "False" through ToString, which bool.TryParse in
                    // GetAutomaticUpdates reads back.
                    cmd.Parameters.Add(new SQLiteParameter("@value", automaticUpdates.ToString()));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same lookup as GetLanguageQuery, but for the automatic_updates key; returns null when
        /// the row is absent.
        /// </summary>
        private static string GetAutomaticUpdatesQuery()
        {
            using (SQLiteConnection conn = GetDataBaseConnection())
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM settings WHERE name = @name", conn))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@name", "automatic_updates"));
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            return reader["value"].ToString();
                        }
                        return null;
                    }
                }
            }
        }

        private static string GetDataBasePath()
        {
            // CreateDirectory creates the anyPDF folder if it is missing and returns it if it
            // already exists, so every call also makes sure the folder is there. The parts are
            // joined with backslashes.
            return Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\anyPDF").FullName + @"\anyPDF.sqlite";
        }

        /// <summary>
        /// Returns an already opened connection. The caller owns it and must dispose it; every
        /// caller here wraps it in using.
        /// </summary>
        private static SQLiteConnection GetDataBaseConnection()
        {
            SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0}; Version=3;", GetDataBasePath()));
            conn.Open();
            return conn;
        }

        private static void CreateDataBaseIfNotExists()
        {
            // Only the file's existence is checked, so the tables and the seed row are created
            // only when the file is new.
            if (!File.Exists(Path.GetFullPath(GetDataBasePath())))
            {
                SQLiteConnection.CreateFile(GetDataBasePath());
                using (SQLiteConnection conn = GetDataBaseConnection())
                {
                    // Making path the primary key stores each path once. SQLite does not enforce
                    // the VARCHAR lengths, so longer values are still accepted.
                    string createDocumentsTableString = "CREATE TABLE documents(path VARCHAR(500) PRIMARY KEY)";
                    string createSettingsTableString = "CREATE TABLE settings(name VARCHAR(20) PRIMARY KEY," +
                        " value VARCHAR(20))";
                    using (SQLiteCommand createDocumentsTable = new SQLiteCommand(createDocumentsTableString, conn))
                    {
                        createDocumentsTable.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createSettingsTable = new SQLiteCommand(createSettingsTableString, conn))
                    {
                        createSettingsTable.ExecuteNonQuery();
                    }
                    // Seeds automatic_updates with "True", so a fresh database holds an explicit
                    // value; no language row is seeded.
                    using (SQLiteCommand addAutomaticUpdates = new SQLiteCommand("INSERT INTO settings (name, value) VALUES (@name, @value)", conn))
                    {
                        addAutomaticUpdates.Parameters.Add(new SQLiteParameter("@name", "automatic_updates"));
                        addAutomaticUpdates.Parameters.Add(new SQLiteParameter("@value", true.ToString()));
                        addAutomaticUpdates.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every row from documents and leaves the table in place.
        /// </summary>
        private static void DeleteOpenedDocumentsPaths()
        {
            using (SQLiteConnection connection = GetDataBaseConnection())
            using (SQLiteCommand command = new SQLiteCommand("DELETE FROM documents", connection))
            {
                command.ExecuteNonQuery();
            }
        }

        private static void SaveOpenedDocumentsPaths(List<string> documentsPaths)
        {
            // An empty list returns without opening a connection; a null list throws when Count is
            // read.
            if (documentsPaths.Count > 0)
            {
                using (SQLiteConnection connection = GetDataBaseConnection())
                {
                    for (int i = 0; i < documentsPaths.Count; i++)
                    {
                        // Each path gets its own parameterized command on the shared connection,
                        // and each insert is committed on its own, since no transaction is opened.
                        using (SQLiteCommand command = new SQLiteCommand("INSERT INTO documents (path) VALUES (@path)", connection))
                        {
                            command.Parameters.Add(new SQLiteParameter("@path", documentsPaths[i]));
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
    }
}
