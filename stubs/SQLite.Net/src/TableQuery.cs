// Stand-in for SQLite.Net-PCL's TableQuery<T> (namespace SQLite.Net): all rows of T's table, read anew each
// time it is enumerated. Callers only enumerate it.
using System.Collections;
using System.Collections.Generic;

namespace SQLite.Net
{
    public class TableQuery<T> : IEnumerable<T> where T : class
    {
        readonly SQLiteConnection connection;

        internal TableQuery(SQLiteConnection connection)
        {
            this.connection = connection;
        }

        public IEnumerator<T> GetEnumerator()
        {
            TableMapping map = TableMapping.Get(typeof(T));
            return connection.ExecuteQuery<T>("select * from " + map.Quoted, new object[0]).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
