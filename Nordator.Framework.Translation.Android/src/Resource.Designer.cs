// The library's generated resource ids (the library's former name Framework.Language.Android, as the
// app's designer names it). The app's designer (Resource.UpdateIdValues) assigns the app's values
// to these fields.
#pragma warning disable 1591

namespace Framework.Language.Android
{
    public partial class Resource
    {
        public partial class String
        {
            public static int library_name = 2130968576;
        }
    }
}
