// Stand-in for SQLite.Net-PCL's CreateFlags (namespace SQLite.Net): the options of CreateTable. Callers only
// use the default, None: the table is built from the attributes alone.
using System;

namespace SQLite.Net
{
    [Flags]
    public enum CreateFlags
    {
        None = 0
    }
}
