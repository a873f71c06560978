// Stand-in for SQLite.Net-PCL's SQLiteCommand (namespace SQLite.Net): SQL text with its "?" arguments,
// made by SQLiteConnection.CreateCommand and run on that connection.
using System.Collections.Generic;

namespace SQLite.Net
{
    public class SQLiteCommand
    {
        readonly SQLiteConnection connection;
        readonly string commandText;
        readonly object[] args;

        internal SQLiteCommand(SQLiteConnection connection, string commandText, object[] args)
        {
            this.connection = connection;
            this.commandText = commandText;
            this.args = args ?? new object[0];
        }

        /// <summary>Runs the SQL and maps each row onto a new T.</summary>
        public List<T> ExecuteQuery<T>() where T : class
        {
            return connection.ExecuteQuery<T>(commandText, args);
        }

        /// <summary>Runs the SQL; returns the number of rows changed.</summary>
        public int ExecuteNonQuery()
        {
            return connection.RunNonQuery(commandText, args);
        }
    }
}
