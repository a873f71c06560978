/*
 * Keeps one SQLite.Net connection in a static field that every method shares. One of the Init
 * overloads must run before any other call, and calling Init again replaces the connection.
 * Queries, inserts and table changes all go through that connection, and most of them report their
 * outcome as a bool.
 */
using System.Collections.Generic;

using SQLite.Net.Attributes;
using SQLite.Net.Interop;

namespace Nordator.Mobile.Components.Database
{
    public static class DatabaseConnection
    {
        /// <summary>
        /// Null until an Init overload has run.
        /// </summary>
        static SQLite.Net.SQLiteConnection db;

        [Table("Items")]
        public class Stock
        {
            [PrimaryKey, AutoIncrement, Column("_id")]
            public int Id { get; set; }
            [MaxLength(8)]
            public string Symbol { get; set; }
        }

        /// <summary>
        /// Passes true as the third constructor argument, which the other overload exposes as
        /// storeDateTimeAsTicks.
        /// </summary>
        public static void Init(ISQLitePlatform sqlitePlatform, string dbPath)
        {
            db = new SQLite.Net.SQLiteConnection(sqlitePlatform, dbPath, true);
        }

        public static void Init(ISQLitePlatform sqlitePlatform, string dbPath, bool storeDateTimeAsTicks)
        {
            db = new SQLite.Net.SQLiteConnection(sqlitePlatform, dbPath, storeDateTimeAsTicks);
        }

        public static List<T> GetData<T>(string query) where T : class, new()
        {
            // An empty argument array is passed, so the query runs with no bound parameters.
            return db.Query<T>(query, new object[0]);
        }

        public static bool Add<T>(T value)
        {
            int rows = db.Insert(value);
            // True when Insert reports at least one affected row.
            return rows > 0;
        }

        public static bool CreateTable<T>()
        {
            int rows = db.CreateTable<T>();
            return rows > 0;
        }

        public static bool DropTable<T>()
        {
            int dropped = db.DropTable<T>();
            return dropped == 0;
        }

        public static SQLite.Net.SQLiteConnection GetConnection()
        {
            return db;
        }
    }
}
