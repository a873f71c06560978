// The generated resource ids of the library's Android build (Nordator.Framework.Common.Android). The
// app's designer (Resource.UpdateIdValues) assigns the app's values to these fields.
#pragma warning disable 1591

namespace Nordator.Framework.Common.Android
{
    public partial class Resource
    {
        public partial class String
        {
            public static int library_name = 2130968576;
        }
    }
}
