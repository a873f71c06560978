// Stand-in for SQLite.Net-PCL's ISQLitePlatform (namespace SQLite.Net.Interop): the platform handed to
// SQLiteConnection. This replacement always works through Mono.Data.Sqlite, so the platform only marks
// which host the connection was made for.
namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}
