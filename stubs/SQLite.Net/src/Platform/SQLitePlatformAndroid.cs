// Stand-in for SQLite.Net.Platform.XamarinAndroid's SQLitePlatformAndroid: the Android platform the app
// passes to DatabaseConnection.Init. The connection itself runs on Mono.Data.Sqlite (libsqlite3).
using SQLite.Net.Interop;

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : ISQLitePlatform
    {
        public SQLitePlatformAndroid()
        {
        }
    }
}
