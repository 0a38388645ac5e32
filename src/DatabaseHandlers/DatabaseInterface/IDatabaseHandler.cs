using System;
using System.Data;
using System.Data.Common;

namespace DatabaseHandlers.DatabaseInterface
{
    /// <summary>
    /// One open connection and the command being built on it. The SQLGet readers turn NULL into
    /// -1 (ids), "" (strings), null (dates) and 0 (decimals).
    /// </summary>
    public interface IDatabaseHandler : IDisposable
    {
        void CreateCommand(string pQuery);
        void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection = ParameterDirection.Input);
        DbDataReader ExecuteReader();
        int SQLGetId(DbDataReader pReader, int pIndex);
        string SQLGetString(DbDataReader pReader, int pIndex);
        DateTime? SQLGetDateTime(DbDataReader pReader, int pIndex);
        decimal SQLGetDecimal(DbDataReader pReader, int pIndex);
    }
}
