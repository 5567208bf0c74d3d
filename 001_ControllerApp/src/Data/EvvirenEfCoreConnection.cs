/*
 * Opens a SQLite connection to a given file, or to a default path, with connection pooling turned
 * off.
 */
using Microsoft.Data.Sqlite;
using ControllerApp.Constants;

namespace ControllerApp.Data
{
    public class EvvirenEfCoreConnection : SqliteConnection
    {
        /// <summary>
        /// The argument is used as the file name, and a null argument falls back to the default
        /// path.
        /// </summary>
        public EvvirenEfCoreConnection(string connectionString) : base($"Filename={connectionString ?? Constants.Constants.DatabasePath};Pooling=False")
        {
        }
        public EvvirenEfCoreConnection() : this(null)
        {
        }
    }
}
