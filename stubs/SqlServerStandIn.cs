// A stand-in for SQL Server, which can't run here: an ADO.NET provider over an SQLite file.
// Its commands drop the WITH (NOLOCK) table hints and turn ISNULL( into IFNULL( as their text
// is set; SQLite does all the rest. The example and the tests register it in their App.config
// and point the Garletor connection string at it. Production uses System.Data.SqlClient.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Stubs
{
    public sealed class SqlServerStandIn : DbProviderFactory
    {
        public static readonly SqlServerStandIn Instance = new SqlServerStandIn();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        private sealed class StandInConnection : SqliteConnection
        {
            protected override DbCommand CreateDbCommand()
            {
                return new StandInCommand { Connection = this };
            }
        }

        private sealed class StandInCommand : SqliteCommand
        {
            public override string CommandText
            {
                get { return base.CommandText; }
                set
                {
                    var text = Regex.Replace(value ?? "", @"\s+WITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
                    base.CommandText = Regex.Replace(text, @"\bISNULL\(", "IFNULL(", RegexOptions.IgnoreCase);
                }
            }
        }
    }
}
