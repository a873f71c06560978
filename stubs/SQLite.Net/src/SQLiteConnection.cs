// Stand-in for SQLite.Net-PCL's SQLiteConnection (namespace SQLite.Net): one open database file, worked
// through Mono.Data.Sqlite (libsqlite3). Offers the members DatabaseConnection and the lists and items
// of SmartMeasure.Data call: queries with "?" parameters mapped onto objects, Insert/Update/Delete by primary key,
// CreateTable/DropTable from the mapping attributes, and one level of transaction (begin, commit, rollback).
// One lock guards the connection, so it may be used from several threads.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public class SQLiteConnection
    {
        readonly object sync = new object();
        readonly SqliteConnection connection;
        readonly ISQLitePlatform platform;
        readonly bool storeDateTimeAsTicks;
        bool inTransaction;

        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, bool storeDateTimeAsTicks)
        {
            if (databasePath == null)
                throw new ArgumentNullException("databasePath");

            platform = sqlitePlatform;
            this.storeDateTimeAsTicks = storeDateTimeAsTicks;

            var builder = new SqliteConnectionStringBuilder();
            builder.DataSource = databasePath;
            builder.Version = 3;
            connection = new SqliteConnection(builder.ToString());
            connection.Open();
        }

        /// <summary>True between BeginTransaction and Commit.</summary>
        public bool IsInTransaction
        {
            get
            {
                lock (sync)
                    return inTransaction;
            }
        }

        /// <summary>Opens a transaction; fails when one is already open.</summary>
        public void BeginTransaction()
        {
            lock (sync)
            {
                if (inTransaction)
                    throw new InvalidOperationException("Cannot begin a transaction while already in a transaction.");
                RunNonQuery("begin transaction", new object[0]);
                inTransaction = true;
            }
        }

        /// <summary>Commits the open transaction; does nothing when none is open.</summary>
        public void Commit()
        {
            lock (sync)
            {
                if (!inTransaction)
                    return;
                try
                {
                    RunNonQuery("commit", new object[0]);
                }
                catch
                {
                    try { RunNonQuery("rollback", new object[0]); }
                    catch (SqliteException) { }
                    throw;
                }
                finally
                {
                    inTransaction = false;
                }
            }
        }

        /// <summary>Rolls the open transaction back; does nothing when none is open.</summary>
        public void Rollback()
        {
            lock (sync)
            {
                if (!inTransaction)
                    return;
                try
                {
                    RunNonQuery("rollback", new object[0]);
                }
                finally
                {
                    inTransaction = false;
                }
            }
        }

        public SQLiteCommand CreateCommand(string cmdText, params object[] args)
        {
            return new SQLiteCommand(this, cmdText, args);
        }

        /// <summary>Runs the query and makes one T per row, setting the properties whose columns the
        /// result holds (names match without regard to case), in the order of the result's columns.</summary>
        public List<T> Query<T>(string query, params object[] args) where T : class
        {
            return ExecuteQuery<T>(query, args);
        }

        /// <summary>Every row of T's table.</summary>
        public TableQuery<T> Table<T>() where T : class
        {
            return new TableQuery<T>(this);
        }

        /// <summary>Inserts all columns but an auto-increment key, then sets that key from the new rowid.
        /// Returns the number of rows inserted.</summary>
        public int Insert(object obj)
        {
            if (obj == null)
                return 0;

            TableMapping map = TableMapping.Get(obj.GetType());
            var columns = map.Columns.Where(c => !c.IsAutoInc).ToArray();

            string sql;
            if (columns.Length == 0)
                sql = "insert into " + map.Quoted + " default values";
            else
                sql = "insert into " + map.Quoted + "(" + string.Join(",", columns.Select(c => c.Quoted).ToArray())
                    + ") values (" + string.Join(",", columns.Select(c => "?").ToArray()) + ")";
            object[] values = columns.Select(c => c.GetValue(obj)).ToArray();

            lock (sync)
            {
                int rows = RunNonQuery(sql, values);
                if (map.PK != null && map.PK.IsAutoInc)
                {
                    long id;
                    using (var cmd = Prepare("select last_insert_rowid()", new object[0]))
                        id = Convert.ToInt64(cmd.ExecuteScalar());
                    map.PK.SetValue(obj, ValueConverter.FromDb(id, map.PK.ColumnType, storeDateTimeAsTicks));
                }
                return rows;
            }
        }

        /// <summary>Writes all non-key columns to the row with the object's primary key. Returns the number
        /// of rows changed.</summary>
        public int Update(object obj)
        {
            if (obj == null)
                return 0;

            TableMapping map = TableMapping.Get(obj.GetType());
            if (map.PK == null)
                throw new NotSupportedException("Cannot update " + map.TableName + ": it has no PK");

            var columns = map.Columns.Where(c => !c.IsPK).ToArray();
            if (columns.Length == 0)
                return 0;

            string sql = "update " + map.Quoted + " set "
                + string.Join(",", columns.Select(c => c.Quoted + " = ?").ToArray())
                + " where " + map.PK.Quoted + " = ?";
            var values = new List<object>(columns.Select(c => c.GetValue(obj)));
            values.Add(map.PK.GetValue(obj));

            lock (sync)
                return RunNonQuery(sql, values.ToArray());
        }

        /// <summary>Deletes the row of T's table with the given primary key. Returns the number of rows
        /// deleted.</summary>
        public int Delete<T>(object primaryKey)
        {
            TableMapping map = TableMapping.Get(typeof(T));
            if (map.PK == null)
                throw new NotSupportedException("Cannot delete " + map.TableName + ": it has no PK");

            string sql = "delete from " + map.Quoted + " where " + map.PK.Quoted + " = ?";
            lock (sync)
                return RunNonQuery(sql, new[] { primaryKey });
        }

        /// <summary>Creates T's table and its indexes if they do not exist; an existing table gets the
        /// columns it lacks. Returns 1 when the table was created, else 0.</summary>
        public int CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
        {
            TableMapping map = TableMapping.Get(typeof(T));
            int result = 0;

            lock (sync)
            {
                var existing = ExistingColumns(map.TableName);
                if (existing.Count == 0)
                {
                    var sql = new StringBuilder();
                    sql.Append("create table if not exists ").Append(map.Quoted).Append("(\n");
                    sql.Append(string.Join(",\n", map.Columns.Select(c => c.Declaration(storeDateTimeAsTicks)).ToArray()));
                    sql.Append("\n)");
                    RunNonQuery(sql.ToString(), new object[0]);
                    result = 1;
                }
                else
                {
                    foreach (var column in map.Columns)
                    {
                        if (!existing.Contains(column.Name))
                            RunNonQuery("alter table " + map.Quoted + " add column "
                                + column.Quoted + " " + ValueConverter.SqlType(column.ColumnType, column.MaxLength, storeDateTimeAsTicks),
                                new object[0]);
                    }
                }

                foreach (var column in map.Columns.Where(c => c.IsIndexed))
                {
                    string indexName = map.TableName + "_" + column.Name;
                    RunNonQuery("create index if not exists " + TableMapping.Quote(indexName) + " on "
                        + map.Quoted + "(" + column.Quoted + ")", new object[0]);
                }
            }
            return result;
        }

        /// <summary>Drops T's table (and with it its indexes) if it exists. Returns 0.</summary>
        public int DropTable<T>()
        {
            TableMapping map = TableMapping.Get(typeof(T));
            lock (sync)
                RunNonQuery("drop table if exists " + map.Quoted, new object[0]);
            return 0;
        }

        internal int RunNonQuery(string sql, object[] args)
        {
            lock (sync)
            {
                using (var cmd = Prepare(sql, args))
                    return cmd.ExecuteNonQuery();
            }
        }

        internal List<T> ExecuteQuery<T>(string sql, object[] args) where T : class
        {
            TableMapping map = TableMapping.Get(typeof(T));
            var result = new List<T>();

            lock (sync)
            {
                // All rows are read before any object is made: the setters of the data classes write
                // back through this connection, which must not happen while the reader is open.
                TableMapping.Column[] columns;
                var rows = new List<object[]>();
                using (var cmd = Prepare(sql, args))
                using (var reader = cmd.ExecuteReader())
                {
                    columns = new TableMapping.Column[reader.FieldCount];
                    for (int i = 0; i < columns.Length; i++)
                        columns[i] = map.FindColumn(reader.GetName(i));

                    while (reader.Read())
                    {
                        var row = new object[columns.Length];
                        for (int i = 0; i < columns.Length; i++)
                        {
                            if (columns[i] != null)
                                row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        }
                        rows.Add(row);
                    }
                }

                foreach (var row in rows)
                {
                    var obj = (T)Activator.CreateInstance(typeof(T), true);
                    for (int i = 0; i < columns.Length; i++)
                    {
                        if (columns[i] != null)
                            columns[i].SetValue(obj, ValueConverter.FromDb(row[i], columns[i].ColumnType, storeDateTimeAsTicks));
                    }
                    result.Add(obj);
                }
            }
            return result;
        }

        SqliteCommand Prepare(string sql, object[] args)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            if (args != null)
            {
                foreach (object arg in args)
                {
                    var parameter = new SqliteParameter();
                    parameter.Value = ValueConverter.ToDb(arg, storeDateTimeAsTicks);
                    cmd.Parameters.Add(parameter);
                }
            }
            return cmd;
        }

        HashSet<string> ExistingColumns(string tableName)
        {
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = Prepare("pragma table_info(" + TableMapping.Quote(tableName) + ")", new object[0]))
            using (var reader = cmd.ExecuteReader())
            {
                int nameIndex = reader.GetOrdinal("name");
                while (reader.Read())
                    names.Add(reader.GetString(nameIndex));
            }
            return names;
        }
    }
}
