/*
 * Gives each caller its own open database connection, resolved from configuration through the
 * ADO.NET provider factories, with one command at a time on it. Callers call CreateCommand, then
 * AddParameter for each parameter, then ExecuteReader, and read columns through the SQLGet
 * helpers. Disposing the handler disposes both the command and the connection.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;
using GarletorUtils;

namespace DatabaseHandlers
{
    /// <summary>
    /// Opens the connection string named "Garletor" in the host's config, through the provider
    /// that its providerName names (System.Data.SqlClient in production).
    /// </summary>
    public class DatabaseHandler : IDatabaseHandler
    {
        private readonly DbConnection mConnection;
        private DbCommand mCommand;

        private DatabaseHandler()
        {
            // The "Garletor" entry must exist, because its ProviderName and ConnectionString are
            // read without a check.
            var settings = ConfigurationManager.ConnectionStrings["Garletor"];

            mConnection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            mConnection.ConnectionString = settings.ConnectionString;
            // The connection is opened here, so creating a handler already reaches the database,
            // and a connection failure surfaces from GetDatabaseHandler.
            mConnection.Open();
        }

        public static IDatabaseHandler GetDatabaseHandler()
        {
            return new DatabaseHandler();
        }

        public static string SQLBoolean(bool pValue)
        {
            return pValue ? "1" : "0";
        }

        public void CreateCommand(string pQuery)
        {
            // Replacing the command drops any parameters added for the previous query, so
            // parameters must follow the CreateCommand they belong to.
            mCommand?.Dispose();
            mCommand = mConnection.CreateCommand();
            mCommand.CommandText = pQuery;
        }

        public void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection = ParameterDirection.Input)
        {
            var parameter = mCommand.CreateParameter();
            parameter.ParameterName = pName;
            parameter.DbType = pType;
            // A null value is sent as DBNull, so the parameter is still bound.
            parameter.Value = pValue ?? DBNull.Value;
            parameter.Direction = pDirection;
            mCommand.Parameters.Add(parameter);
        }

        public DbDataReader ExecuteReader()
        {
            return mCommand.ExecuteReader();
        }

        public int SQLGetId(DbDataReader pReader, int pIndex)
        {
            // Convert.ToInt32 accepts any numeric column type, 64-bit integers included.
            return pReader.IsDBNull(pIndex) ? -1 : Convert.ToInt32(pReader.GetValue(pIndex));
        }

        public string SQLGetString(DbDataReader pReader, int pIndex)
        {
            return pReader.IsDBNull(pIndex) ? "" : Convert.ToString(pReader.GetValue(pIndex));
        }

        public DateTime? SQLGetDateTime(DbDataReader pReader, int pIndex)
        {
            return pReader.IsDBNull(pIndex) ? (DateTime?)null : pReader.GetDateTime(pIndex);
        }

        public decimal SQLGetDecimal(DbDataReader pReader, int pIndex)
        {
            return Utils.SQLObjectGetDecimal(pReader.GetValue(pIndex));
        }

        public void Dispose()
        {
            mCommand?.Dispose();
            mConnection.Dispose();
        }
    }
}
