/*
 * Gives every query an OLE DB command over one shared connection to the Windows Search provider,
 * opened lazily on first use.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;

namespace Library.WindowsSearch
{
    internal sealed class WindowsSearchDatabase : IDatabase
    {
        private const string _connectionString = "Provider=Search.CollatorDSO;Encrypt=yes;Extended Properties=\"Application=Windows\"";

        public OleDbCommand Query(string sql)
        {
            // The connection opens once, on first use; if opening fails the query throws and the
            // next one tries again.
            var con = _oleDBConnection.Value;
            var command = new OleDbCommand(sql, con);
            return command;
        }

        /// <summary>
        /// With PublicationOnly, threads reading Value at the same time may each run this factory,
        /// and the first result to finish is kept. The factory disposes its own connection before
        /// rethrowing, so a failed open leaves none behind.
        /// </summary>
        private Lazy<OleDbConnection> _oleDBConnection = new Lazy<OleDbConnection>(() =>
        {
            OleDbConnection connection = null;
            try
            {
                connection = new OleDbConnection(_connectionString);
                connection.Open();
            }
            catch (System.Exception)
            {
                connection?.Dispose();
                throw;
            }
            return connection;
        }, System.Threading.LazyThreadSafetyMode.PublicationOnly);
    }
}
