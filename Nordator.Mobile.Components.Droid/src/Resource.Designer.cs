#pragma warning disable 1591
// The library's generated resource ids. The app's designer (Resource.UpdateIdValues) assigns
// the app's values to these fields.

namespace Nordator.Mobile.Components.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public static int color = 2130837504;
            public static int fontbold = 2130837505;
            public static int fontnar = 2130837506;
            public static int fontreg = 2130837507;
            public static int kasten = 2130837508;
            public static int linie = 2130837509;
            public static int liniefrei = 2130837510;
            public static int pfeil = 2130837511;
            public static int popup_bg = 2130837512;
            public static int testicon = 2130837513;
            public static int textfeld = 2130837514;
        }

        public partial class Id
        {
            public static int editText = 2131034112;
        }

        public partial class Layout
        {
            public static int TextEditPopUp = 2130903040;
        }

        public partial class String
        {
            public static int library_name = 2130968576;
        }
    }
}
