/*
 * Gives each test its own SQLite file in a new temporary directory, built by running three SQL
 * scripts from the output folder in a fixed order, and runs SQL against that file. The static
 * constructor points the domain at the test assembly's configuration and keeps it in place after
 * HttpRuntime's class constructor has run.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>A new database for each test, made from the project's own SQL.</summary>
    public static class Db
    {
        static Db()
        {
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Security.Tests.dll.config"));
            // Mono's HttpRuntime puts in place a web configuration, which finds no Web.config
            // outside a host: the test's own configuration is put back.
            FieldInfo system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            // Reading a setting loads the test configuration before the field is captured. Get(0)
            // needs at least one appSettings entry.
            ConfigurationManager.AppSettings.Get(0);
            object own = system.GetValue(null);
            // HttpRuntime's class constructor replaces the configuration system, so the saved one
            // is put back straight after it.
            RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
            system.SetValue(null, own);
        }

        /// <summary>
        /// Reads DataDirectory on each call, so it always follows the latest Create.
        /// </summary>
        private static string File { get { return Path.Combine((string)AppDomain.CurrentDomain.GetData("DataDirectory"), "Security.db"); } }

        public static void Create()
        {
            // The "N" format gives 32 hex digits with no dashes, so each test gets a new, empty
            // directory.
            string dir = Path.Combine(Path.GetTempPath(), "security-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            AppDomain.CurrentDomain.SetData("DataDirectory", dir);
            foreach (string f in new[] { "framework.sql", "tables.sql", "data.sql" })
                Exec(System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f)));
        }

        public static object Exec(string sql)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + File))
            {
                c.Open();
                // ExecuteScalar returns the first column of the first row, or null when there are
                // no rows. Callers pass several ';'-joined statements in one call.
                using (SqliteCommand cmd = new SqliteCommand(sql, c)) return cmd.ExecuteScalar();
            }
        }
    }
}
