/*
 * Runs SQL against the database named by the "Garletor" connection string, building that database
 * on the first call. The first call deletes garletor.db, runs schema.sql and then inserts fixed
 * lookup rows, each through a nested call to this same method. Every call opens its own connection
 * and runs its text as one non-query command.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorteBex.Tests
{
    /// <summary>
    /// A fresh database, made from src/Database/schema.sql once a run, with the lookup rows the
    /// reports cache; each test inserts its own transactions or activities under its own keys.
    /// </summary>
    internal static class TestDatabase
    {
        private static bool mCreated;

        public static void Execute(string pSql)
        {
            if (!mCreated)
            {
                // Set before the nested calls so they skip this block instead of recursing again.
                mCreated = true;
                // File.Delete does nothing when the file is absent, so the first run also works.
                File.Delete("garletor.db");
                // schema.sql is read from the test output folder.
                Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
                Execute(@"
INSERT INTO SdProductTypes VALUES (10, 'Rooms', 'Room charges', 1, 1);
INSERT INTO SdProductTypes VALUES (11, 'Old Rooms', 'Retired', 1, 0);
INSERT INTO SdProductTypes VALUES (30, 'Beverages', 'Bar', 3, 1);
INSERT INTO GarletorProducts VALUES (1, 'Cancellation Fee', 'Late cancellation', 10);
INSERT INTO GarletorProducts VALUES (2, 'Double Room', 'Per night', 10);
INSERT INTO GarletorProducts VALUES (3, 'Suite', 'Retired suite', 11);
INSERT INTO GarletorProducts VALUES (4, 'Wine', 'Bottle', 30);
INSERT INTO SdPaymentTypes VALUES (1, 'Card', 'Credit card', 1);
INSERT INTO SdExpenseTypes VALUES (2, 'Food', 'Food cost', 0, 1);
INSERT INTO SdExpenseTypes VALUES (26, 'Gratuities', 'Tips', 0, 1);
INSERT INTO SdTerminals VALUES ('T3', 'Bar', 1);
INSERT INTO SdTerminals VALUES ('T1', 'Terminal 1', 1);
INSERT INTO SdTerminals VALUES ('T4', 'Pool Bar', 0);");
            }

            // The provider comes from the configured ProviderName.
            var settings = ConfigurationManager.ConnectionStrings["Garletor"];
            using (var connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection())
            {
                connection.ConnectionString = settings.ConnectionString;
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = pSql;
                    // The whole text, including multi-statement batches, goes to the provider as
                    // one command.
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
