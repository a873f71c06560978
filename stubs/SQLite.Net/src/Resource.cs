// Stand-in for the generated Resource class of the SQLite library assembly (namespace SQLite): the app's
// Resource.UpdateIdValues assigns the app's ids to these fields, as Xamarin.Android does for libraries.
#pragma warning disable 1591

namespace SQLite
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource
    {
        public partial class String
        {
            // aapt resource value: 0x7F040000
            public static int ApplicationName = 2130968576;

            // aapt resource value: 0x7F040001
            public static int Hello = 2130968577;

            private String()
            {
            }
        }
    }
}
