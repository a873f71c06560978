#pragma warning disable 1591

namespace Nordator.Mobile.SmartMeasure.Droid {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public static void UpdateIdValues() {
            SQLite.Net.Platform.XamarinAndroid.Resource.String.ApplicationName = global::Nordator.Mobile.SmartMeasure.Droid.Resource.String.ApplicationName;
            SQLite.Net.Platform.XamarinAndroid.Resource.String.Hello = global::Nordator.Mobile.SmartMeasure.Droid.Resource.String.Hello;
            global::Framework.Language.Android.Resource.String.library_name = global::Nordator.Mobile.SmartMeasure.Droid.Resource.String.library_name;
            global::Nordator.Framework.Common.Android.Resource.String.library_name = global::Nordator.Mobile.SmartMeasure.Droid.Resource.String.library_name;
            global::SQLite.Resource.String.ApplicationName = global::Nordator.Mobile.SmartMeasure.Droid.Resource.String.ApplicationName;
            global::SQLite.Resource.String.Hello = global::Nordator.Mobile.SmartMeasure.Droid.Resource.String.Hello;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.color = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.color;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.fontbold = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.fontbold;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.fontnar = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.fontnar;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.fontreg = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.fontreg;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.kasten = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.kasten;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.linie = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.linie;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.liniefrei = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.liniefrei;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.pfeil = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.pfeil;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.popup_bg = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.popup_bg;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.testicon = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.testicon;
            global::Nordator.Mobile.Components.Droid.Resource.Drawable.textfeld = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Drawable.textfeld;
            global::Nordator.Mobile.Components.Droid.Resource.Id.editText = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Id.editText;
            global::Nordator.Mobile.Components.Droid.Resource.Layout.TextEditPopUp = global::Nordator.Mobile.SmartMeasure.Droid.Resource.Layout.TextEditPopUp;
            global::Nordator.Mobile.Components.Droid.Resource.String.library_name = global::Nordator.Mobile.SmartMeasure.Droid.Resource.String.library_name;
        }
        
        public class Animation {
            
            public const int in_from_left = 2130968576;
            
            public const int in_from_right = 2130968577;
            
            public const int out_to_left = 2130968578;
            
            public const int out_to_right = 2130968579;
            
            static Animation() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Animation() {
            }
        }
        
        public class Animator {
            
            public const int slide_in_bottom = 2131034112;
            
            public const int slide_in_left = 2131034113;
            
            public const int slide_in_right = 2131034114;
            
            public const int slide_in_top = 2131034115;
            
            public const int slide_out_bottom = 2131034116;
            
            public const int slide_out_left = 2131034117;
            
            public const int slide_out_right = 2131034118;
            
            public const int slide_out_top = 2131034119;
            
            static Animator() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Animator() {
            }
        }
        
        public class Array {
            
            public const int measure_unit = 2131296258;
            
            // aapt resource value: 0x7f090003
            public const int measure_unit_enum = 2131296259;
            
            // aapt resource value: 0x7f090000
            public const int picture_size = 2131296256;
            
            public const int picture_size_enum = 2131296257;
            
            static Array() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Array() {
            }
        }
        
        public class Attribute {
            
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Attribute() {
            }
        }
        
        public class Drawable {
            
            // aapt resource value: 0x7f020000
            public const int ab_background_textured_nordator = 2130837504;
            
            // aapt resource value: 0x7f020001
            public const int ab_bottom_solid_nordator = 2130837505;
            
            // aapt resource value: 0x7f020002
            public const int ab_solid_nordator = 2130837506;
            
            // aapt resource value: 0x7f020003
            public const int ab_stacked_solid_nordator = 2130837507;
            
            // aapt resource value: 0x7f020004
            public const int ab_texture_tile_nordator = 2130837508;
            
            // aapt resource value: 0x7f020005
            public const int ab_transparent_nordator = 2130837509;
            
            // aapt resource value: 0x7f020006
            public const int aufmass = 2130837510;
            
            // aapt resource value: 0x7f020007
            public const int aufmass_active = 2130837511;
            
            // aapt resource value: 0x7f020008
            public const int b_aufmass = 2130837512;
            
            // aapt resource value: 0x7f020009
            public const int b_aufmass_active = 2130837513;
            
            // aapt resource value: 0x7f02000a
            public const int b_einbauort = 2130837514;
            
            // aapt resource value: 0x7f02000b
            public const int b_einbauort_active = 2130837515;
            
            // aapt resource value: 0x7f02000c
            public const int b_elementmass = 2130837516;
            
            // aapt resource value: 0x7f02000d
            public const int b_elementmass_active = 2130837517;
            
            // aapt resource value: 0x7f02000e
            public const int b_extra = 2130837518;
            
            // aapt resource value: 0x7f02000f
            public const int b_extra_active = 2130837519;
            
            // aapt resource value: 0x7f020010
            public const int b_kamera = 2130837520;
            
            // aapt resource value: 0x7f020011
            public const int b_kamera_active = 2130837521;
            
            // aapt resource value: 0x7f020012
            public const int border = 2130837522;
            
            // aapt resource value: 0x7f020013
            public const int btn_cab_done_default_nordator = 2130837523;
            
            // aapt resource value: 0x7f020014
            public const int btn_cab_done_focused_nordator = 2130837524;
            
            // aapt resource value: 0x7f020015
            public const int btn_cab_done_nordator = 2130837525;
            
            // aapt resource value: 0x7f020016
            public const int btn_cab_done_pressed_nordator = 2130837526;
            
            // aapt resource value: 0x7f020017
            public const int cab_background_bottom_nordator = 2130837527;
            
            // aapt resource value: 0x7f020018
            public const int cab_background_top_nordator = 2130837528;
            
            // aapt resource value: 0x7f020019
            public const int color = 2130837529;
            
            // aapt resource value: 0x7f02001a
            public const int door1 = 2130837530;
            
            // aapt resource value: 0x7f02001b
            public const int door2 = 2130837531;
            
            // aapt resource value: 0x7f02001c
            public const int einbauort = 2130837532;
            
            // aapt resource value: 0x7f02001d
            public const int einbauort_active = 2130837533;
            
            // aapt resource value: 0x7f02001e
            public const int elementmass = 2130837534;
            
            // aapt resource value: 0x7f02001f
            public const int elementmass_active = 2130837535;
            
            // aapt resource value: 0x7f020020
            public const int extra = 2130837536;
            
            // aapt resource value: 0x7f020021
            public const int extra_active = 2130837537;
            
            // aapt resource value: 0x7f020022
            public const int fontbold = 2130837538;
            
            // aapt resource value: 0x7f020023
            public const int fontnar = 2130837539;
            
            // aapt resource value: 0x7f020024
            public const int fontreg = 2130837540;
            
            // aapt resource value: 0x7f020025
            public const int fraction_line = 2130837541;
            
            // aapt resource value: 0x7f020026
            public const int g_aufmass = 2130837542;
            
            // aapt resource value: 0x7f020027
            public const int g_einbauort = 2130837543;
            
            // aapt resource value: 0x7f020028
            public const int g_elementmass = 2130837544;
            
            // aapt resource value: 0x7f020029
            public const int g_extra = 2130837545;
            
            // aapt resource value: 0x7f02002a
            public const int g_kamera = 2130837546;
            
            // aapt resource value: 0x7f02002b
            public const int Horizontal_Door_Horizontal_01 = 2130837547;
            
            // aapt resource value: 0x7f02002c
            public const int Horizontal_Door_Horizontal_02 = 2130837548;
            
            // aapt resource value: 0x7f02002d
            public const int Horizontal_Window_Horizontal_01 = 2130837549;
            
            // aapt resource value: 0x7f02002e
            public const int Horizontal_Window_Horizontal_02 = 2130837550;
            
            // aapt resource value: 0x7f02002f
            public const int Horizontal_Window_Horizontal_03 = 2130837551;
            
            // aapt resource value: 0x7f020030
            public const int ic_menu_add = 2130837552;
            
            // aapt resource value: 0x7f020031
            public const int ic_menu_camera = 2130837553;
            
            // aapt resource value: 0x7f020032
            public const int ic_menu_copy = 2130837554;
            
            // aapt resource value: 0x7f020033
            public const int ic_menu_delete = 2130837555;
            
            // aapt resource value: 0x7f020034
            public const int ic_menu_forward = 2130837556;
            
            // aapt resource value: 0x7f020035
            public const int ic_menu_help = 2130837557;
            
            // aapt resource value: 0x7f020036
            public const int ic_menu_info_details = 2130837558;
            
            // aapt resource value: 0x7f020037
            public const int ic_menu_moreoverflow = 2130837559;
            
            // aapt resource value: 0x7f020038
            public const int ic_menu_moreoverflow_normal = 2130837560;
            
            // aapt resource value: 0x7f020039
            public const int ic_menu_preferences = 2130837561;
            
            // aapt resource value: 0x7f02003a
            public const int ic_menu_refresh = 2130837562;
            
            // aapt resource value: 0x7f02003b
            public const int ic_menu_upload = 2130837563;
            
            // aapt resource value: 0x7f02003c
            public const int ico = 2130837564;
            
            // aapt resource value: 0x7f02003d
            public const int Icon = 2130837565;
            
            public const int document = 2130837700;
            
            public const int document_attention = 2130837701;
            
            public const int location = 2130837702;
            
            public const int place_online = 2130837703;
            
            public const int tool_warning = 2130837704;
            
            public const int wrench = 2130837705;
            
            // aapt resource value: 0x7f02003e
            public const int kamera = 2130837566;
            
            // aapt resource value: 0x7f02003f
            public const int kamera_active = 2130837567;
            
            // aapt resource value: 0x7f020040
            public const int kasten = 2130837568;
            
            // aapt resource value: 0x7f020041
            public const int kastenfrei = 2130837569;
            
            // aapt resource value: 0x7f020042
            public const int linie = 2130837570;
            
            // aapt resource value: 0x7f020043
            public const int liniefrei = 2130837571;
            
            // aapt resource value: 0x7f020044
            public const int list_focused_nordator = 2130837572;
            
            // aapt resource value: 0x7f020045
            public const int list_pressed_nordator = 2130837573;
            
            // aapt resource value: 0x7f020046
            public const int menu_dropdown_panel_nordator = 2130837574;
            
            // aapt resource value: 0x7f020047
            public const int nordator = 2130837575;
            
            // aapt resource value: 0x7f020048
            public const int pfeil = 2130837576;
            
            // aapt resource value: 0x7f020049
            public const int popup_bg = 2130837577;
            
            // aapt resource value: 0x7f02004a
            public const int progress_bg_nordator = 2130837578;
            
            // aapt resource value: 0x7f02004b
            public const int progress_horizontal_nordator = 2130837579;
            
            // aapt resource value: 0x7f02004c
            public const int progress_primary_nordator = 2130837580;
            
            // aapt resource value: 0x7f02004d
            public const int progress_secondary_nordator = 2130837581;
            
            // aapt resource value: 0x7f02004e
            public const int selectable_background_nordator = 2130837582;
            
            // aapt resource value: 0x7f02004f
            public const int spinner_ab_default_nordator = 2130837583;
            
            // aapt resource value: 0x7f020050
            public const int spinner_ab_disabled_nordator = 2130837584;
            
            // aapt resource value: 0x7f020051
            public const int spinner_ab_focused_nordator = 2130837585;
            
            // aapt resource value: 0x7f020052
            public const int spinner_ab_pressed_nordator = 2130837586;
            
            // aapt resource value: 0x7f020053
            public const int spinner_background_ab_nordator = 2130837587;
            
            // aapt resource value: 0x7f020054
            public const int splash = 2130837588;
            
            // aapt resource value: 0x7f020055
            public const int tab_indicator_ab_nordator = 2130837589;
            
            // aapt resource value: 0x7f020056
            public const int tab_selected_focused_nordator = 2130837590;
            
            // aapt resource value: 0x7f020057
            public const int tab_selected_nordator = 2130837591;
            
            // aapt resource value: 0x7f020058
            public const int tab_selected_pressed_nordator = 2130837592;
            
            // aapt resource value: 0x7f020059
            public const int tab_unselected_focused_nordator = 2130837593;
            
            // aapt resource value: 0x7f02005a
            public const int tab_unselected_nordator = 2130837594;
            
            // aapt resource value: 0x7f02005b
            public const int tab_unselected_pressed_nordator = 2130837595;
            
            // aapt resource value: 0x7f02005c
            public const int testicon = 2130837596;
            
            // aapt resource value: 0x7f02005d
            public const int textfeld = 2130837597;
            
            // aapt resource value: 0x7f02005e
            public const int Thumbnails_Door_Door01 = 2130837598;
            
            // aapt resource value: 0x7f02005f
            public const int Thumbnails_Door_Door02 = 2130837599;
            
            // aapt resource value: 0x7f020060
            public const int Thumbnails_Window_Win01 = 2130837600;
            
            // aapt resource value: 0x7f020061
            public const int Thumbnails_Window_Win02 = 2130837601;
            
            // aapt resource value: 0x7f020062
            public const int Thumbnails_Window_Win03 = 2130837602;
            
            // aapt resource value: 0x7f020063
            public const int trash = 2130837603;
            
            // aapt resource value: 0x7f020064
            public const int Vertical_Door_Vertical_01 = 2130837604;
            
            // aapt resource value: 0x7f020065
            public const int Vertical_Door_Vertical_01_1 = 2130837605;
            
            // aapt resource value: 0x7f020066
            public const int Vertical_Door_Vertical_02 = 2130837606;
            
            // aapt resource value: 0x7f020067
            public const int Vertical_Door_Vertical_02_1 = 2130837607;
            
            // aapt resource value: 0x7f020068
            public const int Vertical_Window_Vertical_01 = 2130837608;
            
            // aapt resource value: 0x7f020069
            public const int Vertical_Window_Vertical_01_1 = 2130837609;
            
            // aapt resource value: 0x7f02006a
            public const int Vertical_Window_Vertical_02 = 2130837610;
            
            // aapt resource value: 0x7f02006b
            public const int Vertical_Window_Vertical_02_1 = 2130837611;
            
            // aapt resource value: 0x7f02006c
            public const int Vertical_Window_Vertical_03 = 2130837612;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public class Id {
            
            public const int OkButton = 2131492992;
            
            public const int ProjectName = 2131492965;
            
            public const int action_update = 2131493900;
            
            public const int action_upload = 2131493901;
            
            public const int ProjectRibbon = 2131492964;
            
            public const int ProjectUploadDate = 2131492966;
            
            public const int WelcomeText = 2131492986;
            
            public const int action_measure_device = 2131493950;
            
            public const int backLayout = 2131493301;
            
            public const int btn0 = 2131492891;
            
            public const int btn1 = 2131492878;
            
            public const int btn2 = 2131492879;
            
            public const int btn3 = 2131492880;
            
            public const int btn4 = 2131492882;
            
            public const int btn5 = 2131492883;
            
            public const int btn6 = 2131492884;
            
            public const int btn7 = 2131492886;
            
            public const int btn8 = 2131492887;
            
            public const int btn9 = 2131492888;
            
            public const int btnAuto = 2131492874;
            
            public const int btnBackspace = 2131492898;
            
            public const int btnClear = 2131492873;
            
            public const int btnComment = 2131492902;
            
            public const int btnDelete = 2131492973;
            
            public const int btnDimension = 2131492901;
            
            public const int btnDiv = 2131492897;
            
            public const int btnDot = 2131492890;
            
            public const int btnEmpty = 2131492892;
            
            public const int btnInchDone = 2131492931;
            
            public const int btnInstanceDelete = 2131492939;
            
            public const int btnMeasureLevelDone = 2131492943;
            
            public const int btnMinus = 2131492895;
            
            public const int btnMultiply = 2131492896;
            
            public const int btnOK = 2131492899;
            
            public const int btnPlus = 2131492894;
            
            public const int btnPositionCopy = 2131492954;
            
            public const int btnPositionDelete = 2131492956;
            
            public const int btnPositionRaiseQty = 2131492955;
            
            public const int btnUpload = 2131492972;
            
            public const int buttonClear = 2131492980;
            
            public const int buttonHelp = 2131492961;
            
            public const int buttonSettings = 2131492981;
            
            public const int buttonUpdate = 2131492977;
            
            public const int checkBoxCreateDemo = 2131492990;
            
            public const int checkBoxSendFeedback = 2131492991;
            
            public const int content = 2131492911;
            
            public const int defaultUnitText = 2131492987;
            
            public const int detail = 2131492941;
            
            public const int editDenominator = 2131492929;
            
            public const int editDescriptionText = 2131492925;
            
            public const int editMeasureLevelValue = 2131492942;
            
            public const int editNumber = 2131492926;
            
            public const int editNumerator = 2131492928;
            
            public const int editText = 2131493017;
            
            public const int editTextEditor = 2131493016;
            
            public const int expArticlesInfo = 2131492866;
            
            public const int expListPositions = 2131492958;
            
            public const int frameEditSelection = 2131492912;
            
            public const int frameFooter = 2131492959;
            
            public const int frameLayoutZoom = 2131493003;
            
            public const int frameMain = 2131492957;
            
            public const int container_property_list = 2131493500;
            
            public const int headerFragment = 2131493501;
            
            public const int expandedPositionFragment = 2131493502;
            
            public const int textViewPositions = 2131493503;
            
            public const int txtPosition = 2131493504;
            
            public const int txtDescription = 2131493505;
            
            public const int txtSeries = 2131493506;
            
            public const int txtMeasurements = 2131493507;
            
            public const int txtCount = 2131493508;
            
            public const int imgPositionImage = 2131493509;
            
            public const int txtInstanceIndex = 2131493510;
            
            public const int txtComment = 2131493511;
            
            public const int imgLocationImage = 2131493512;
            
            public const int imgDetails = 2131493513;
            
            public const int imgErrors = 2131493514;
            
            public const int framePositionDim = 2131493006;
            
            public const int gridComments = 2131493005;
            
            public const int gridGallery = 2131492916;
            
            public const int header = 2131492908;
            
            public const int imageButtonRefresh = 2131492960;
            
            public const int imageCheckBox = 2131492870;
            
            public const int imageCommentPreview = 2131492904;
            
            public const int imageDoor1 = 2131493020;
            
            public const int imageDoor2 = 2131493021;
            
            public const int imageEditSelection = 2131492915;
            
            public const int imageElementDim = 2131492936;
            
            public const int imageGalleryItem = 2131492917;
            
            public const int imageHeaderPosition = 2131492919;
            
            public const int imageInstallationPlace = 2131493010;
            
            public const int imageKamera = 2131492934;
            
            public const int imagePosition = 2131492947;
            
            public const int imagePositionDim = 2131493008;
            
            public const int imageSiteDim = 2131492935;
            
            public const int imageSketch = 2131492994;
            
            public const int imageUploadProject = 2131492967;
            
            public const int imageView1 = 2131492968;
            
            public const int imageView3 = 2131493025;
            
            public const int imageWindow1 = 2131493022;
            
            public const int imageWindow2 = 2131493023;
            
            public const int imageWindow3 = 2131493024;
            
            public const int imageZoom = 2131493004;
            
            public const int imgIcoKasten = 2131492999;
            
            public const int imgIcoKastenFrei = 2131493000;
            
            public const int imgIcoLinie = 2131493001;
            
            public const int imgIcoLinieFrei = 2131493002;
            
            public const int imgIcoPfeil = 2131492997;
            
            public const int imgIcoTextFeld = 2131492998;
            
            public const int keyboardview = 2131493014;
            
            public const int layout = 2131492984;
            
            public const int layoutCommentCell = 2131492903;
            
            public const int layoutEditSelection = 2131492913;
            
            public const int layoutFraction = 2131492927;
            
            public const int layoutInstallationPlace = 2131493009;
            
            public const int layoutPositionDim = 2131493007;
            
            public const int layoutSetup = 2131492985;
            
            public const int layoutSketch = 2131492993;
            
            public const int layoutSubToolbar = 2131492995;
            
            public const int layoutToolbar = 2131492996;
            
            public const int line = 2131492910;
            
            public const int linearLayout1 = 2131492871;
            
            public const int linearLayout2 = 2131492900;
            
            public const int linearLayout3 = 2131492875;
            
            public const int linearLayout4 = 2131492893;
            
            public const int linearPagesIndicatorLayout = 2131493019;
            
            public const int listBtDevices = 2131492867;
            
            public const int listProjects = 2131492976;
            
            public const int mainLayout = 2131492945;
            
            public const int master = 2131492940;
            
            public const int menu_DiscardText = 2131493042;
            
            public const int menu_Save = 2131493040;
            
            public const int menu_SaveText = 2131493041;
            
            public const int menu_Scan = 2131493031;
            
            public const int menu_add = 2131493026;
            
            public const int menu_add_text = 2131493027;
            
            public const int menu_camera = 2131493029;
            
            public const int menu_delete = 2131493033;
            
            public const int menu_door_wall_section = 2131493038;
            
            public const int menu_image = 2131493034;
            
            public const int menu_info = 2131493030;
            
            public const int menu_last_image = 2131493035;
            
            public const int menu_photo = 2131493028;
            
            public const int menu_project_images = 2131493036;
            
            public const int menu_wall_section = 2131493037;
            
            public const int menu_window_wall_section = 2131493039;
            
            public const int paper = 2131492944;
            
            public const int progressUpdate = 2131492978;
            
            public const int progressUploading = 2131492974;
            
            public const int radioImperial = 2131492989;
            
            public const int radioMetric = 2131492988;
            
            public const int relativeLayoutHeader = 2131492918;
            
            public const int reset = 2131493032;
            
            public const int tableLayout1 = 2131492876;
            
            public const int tableRow1 = 2131492877;
            
            public const int tableRow2 = 2131492881;
            
            public const int tableRow3 = 2131492885;
            
            public const int tableRow4 = 2131492889;
            
            public const int testLayout = 2131493015;
            
            public const int textArticleInfo = 2131492864;
            
            public const int textArticleInfosHeader = 2131492865;
            
            public const int textBtDeviceAddress = 2131492869;
            
            public const int textBtDeviceName = 2131492868;
            
            public const int textCommentTitle = 2131492906;
            
            public const int textDate = 2131492907;
            
            public const int textDescription = 2131492949;
            
            public const int textDimensions = 2131492951;
            
            public const int textHeaderBaseColor = 2131492922;
            
            public const int textHeaderDimensions = 2131492924;
            
            public const int textHeaderInsertionsColor = 2131492923;
            
            public const int textHeaderPositionName = 2131492920;
            
            public const int textHeaderQuantity = 2131492953;
            
            public const int textHeaderSystem = 2131492921;
            
            public const int textInstOptInstanceName = 2131492938;
            
            public const int textInstOptPosName = 2131492937;
            
            public const int textInstanceDescription = 2131492933;
            
            public const int textInstanceID = 2131492932;
            
            public const int textLastUpdate = 2131492982;
            
            public const int textNoPhoto = 2131493011;
            
            public const int textNoPhoto1 = 2131493012;
            
            public const int textPOS = 2131492914;
            
            public const int textPositionName = 2131492948;
            
            public const int textPositionsHeader = 2131492962;
            
            public const int textProjOptName = 2131492969;
            
            public const int textProjOptUpdate = 2131492970;
            
            public const int textProjOptUpload = 2131492971;
            
            public const int textProjectsHeader = 2131492983;
            
            public const int textQuantity = 2131492952;
            
            public const int textServiceURL = 2131493951;
            
            public const int textSystem = 2131492950;
            
            public const int textTextPreview = 2131492905;
            
            public const int textTicketID = 2131492979;
            
            public const int textUploading = 2131492975;
            
            public const int textValue = 2131492872;
            
            public const int textVersion = 2131492963;
            
            public const int textView1 = 2131492930;
            
            public const int toolbarLayout = 2131492946;
            
            public const int viewFlipper = 2131492909;
            
            public const int view_flipper = 2131493013;
            
            public const int wallSectionLayout = 2131493018;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public class Layout {
            
            // aapt resource value: 0x7f030000
            public const int ArticleInfoCell = 2130903040;
            
            // aapt resource value: 0x7f030001
            public const int ArticleInfosHeaderCell = 2130903041;
            
            // aapt resource value: 0x7f030002
            public const int ArticlesInfoFragment = 2130903042;
            
            // aapt resource value: 0x7f030003
            public const int BluetoothDevicesList = 2130903043;
            
            // aapt resource value: 0x7f030004
            public const int BluetoothDevicesListCell = 2130903044;
            
            // aapt resource value: 0x7f030005
            public const int Calculator = 2130903045;
            
            // aapt resource value: 0x7f030006
            public const int CommentCell = 2130903046;
            
            // aapt resource value: 0x7f030007
            public const int Details = 2130903047;
            
            // aapt resource value: 0x7f030008
            public const int EditSelection = 2130903048;
            
            // aapt resource value: 0x7f030009
            public const int Empty = 2130903049;
            
            // aapt resource value: 0x7f03000a
            public const int Gallery = 2130903050;
            
            // aapt resource value: 0x7f03000b
            public const int GalleryItem = 2130903051;
            
            // aapt resource value: 0x7f03000c
            public const int Header = 2130903052;
            
            // aapt resource value: 0x7f03000d
            public const int InchEdit = 2130903053;
            
            // aapt resource value: 0x7f03000e
            public const int InstanceCell = 2130903054;
            
            // aapt resource value: 0x7f03000f
            public const int InstanceOptionsFragment = 2130903055;
            
            // aapt resource value: 0x7f030010
            public const int Main = 2130903056;
            
            // aapt resource value: 0x7f030011
            public const int MeasureLevelValueEdit = 2130903057;
            
            // aapt resource value: 0x7f030012
            public const int Paper = 2130903058;
            
            // aapt resource value: 0x7f030013
            public const int PositionCell = 2130903059;
            
            // aapt resource value: 0x7f030014
            public const int PositionHeaderFragment = 2130903060;
            
            // aapt resource value: 0x7f030015
            public const int PositionOptionsFragment = 2130903061;
            
            // aapt resource value: 0x7f030016
            public const int PositionsList = 2130903062;
            
            // aapt resource value: 0x7f030017
            public const int PositionsListHeader = 2130903063;
            
            // aapt resource value: 0x7f030018
            public const int Pref = 2130903064;
            
            // aapt resource value: 0x7f030019
            public const int ProjectCell = 2130903065;
            
            // aapt resource value: 0x7f03001a
            public const int ProjectOptionsFragment = 2130903066;
            
            // aapt resource value: 0x7f03001b
            public const int ProjectsList = 2130903067;
            
            // aapt resource value: 0x7f03001c
            public const int ProjectsListFooter = 2130903068;
            
            // aapt resource value: 0x7f03001d
            public const int ProjectsListHeader = 2130903069;
            
            // aapt resource value: 0x7f03001e
            public const int SelectSectionDialog = 2130903070;
            
            // aapt resource value: 0x7f03001f
            public const int Setup = 2130903071;
            
            // aapt resource value: 0x7f030020
            public const int SketchTool = 2130903072;
            
            // aapt resource value: 0x7f030021
            public const int SketchTool2 = 2130903073;
            
            // aapt resource value: 0x7f030022
            public const int TabAdditionalFragment = 2130903074;
            
            // aapt resource value: 0x7f030023
            public const int TabElementDimensionsFragment = 2130903075;
            
            // aapt resource value: 0x7f030024
            public const int TabInstallationPlaceFragment = 2130903076;
            
            // aapt resource value: 0x7f030025
            public const int TabSiteDimensionsFragment = 2130903077;
            
            // aapt resource value: 0x7f030026
            public const int TEDFragment = 2130903078;
            
            // aapt resource value: 0x7f030027
            public const int TestLayout = 2130903079;
            
            // aapt resource value: 0x7f030028
            public const int TestLayout2 = 2130903080;
            
            // aapt resource value: 0x7f030029
            public const int TextEditor = 2130903081;
            
            // aapt resource value: 0x7f03002a
            public const int TextEditPopUp = 2130903082;
            
            // aapt resource value: 0x7f03002b
            public const int TSDFragment = 2130903083;
            
            // aapt resource value: 0x7f03002c
            public const int WallSectionSelectionDoor = 2130903084;
            
            // aapt resource value: 0x7f03002d
            public const int WallSectionSelectionWindow = 2130903085;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public class Menu {
            
            // aapt resource value: 0x7f0b0000
            public const int Additional = 2131427328;
            
            // aapt resource value: 0x7f0b0001
            public const int DeviceScanner = 2131427329;
            
            // aapt resource value: 0x7f0b0002
            public const int EditSelection = 2131427330;
            
            // aapt resource value: 0x7f0b0003
            public const int ElementDimensions = 2131427331;
            
            // aapt resource value: 0x7f0b0004
            public const int InstallationPlace = 2131427332;
            
            // aapt resource value: 0x7f0b0005
            public const int Positions = 2131427333;
            
            // aapt resource value: 0x7f0b0006
            public const int SiteDimensions = 2131427334;
            
            // aapt resource value: 0x7f0b0007
            public const int SketchTool = 2131427335;
            
            // aapt resource value: 0x7f0b0008
            public const int TextEditor = 2131427336;
            
            public const int Main = 2131427440;
            
            static Menu() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Menu() {
            }
        }
        
        public class Raw {
            
            public const int Dachschraege = 2131165207;
            
            public const int cs = 2131165184;
            
            public const int da = 2131165185;
            
            public const int de = 2131165186;
            
            public const int demo = 2131165187;
            
            public const int demoproject = 2131165206;
            
            public const int el = 2131165188;
            
            public const int en = 2131165189;
            
            public const int en_US = 2131165190;
            
            public const int es = 2131165191;
            
            public const int exampleImage = 2131165192;
            
            public const int fa = 2131165193;
            
            public const int fr = 2131165194;
            
            public const int it = 2131165195;
            
            public const int nl = 2131165196;
            
            public const int pl = 2131165197;
            
            public const int pt = 2131165198;
            
            public const int pt_BR = 2131165199;
            
            public const int pt_PT = 2131165200;
            
            public const int ru = 2131165201;
            
            public const int sl = 2131165202;
            
            public const int tr = 2131165203;
            
            public const int wallSectionData = 2131165204;
            
            public const int wallSectionData_measureLevel = 2131165205;
            
            static Raw() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Raw() {
            }
        }
        
        public class String {
            
            public const int ApplicationName = 2131230722;
            
            public const int Hello = 2131230721;
            
            public const int add = 2131230746;
            
            public const int added = 2131230955;
            
            public const int additional = 2131230725;
            
            public const int additional_fillings = 2131230763;
            
            public const int additional_items = 2131230758;
            
            public const int all_dimensions_manually_entered_another_dimension_was_adjusted_instead = 2131230846;
            
            public const int all_partial_dimensions_manually_entered_total_dimension_was_adjusted_instead = 2131230848;
            
            public const int apply_benchmark = 2131230948;
            
            public const int arrow = 2131230877;
            
            public const int arrow_options = 2131230876;
            
            public const int at = 2131230838;
            
            public const int auto = 2131230789;
            
            public const int automatic_dimension = 2131230847;
            
            public const int back = 2131230885;
            
            public const int base_profiles = 2131230755;
            
            public const int basic_settings = 2131230812;
            
            public const int benchmark = 2131230947;
            
            public const int big = 2131230783;
            
            public const int bold = 2131230871;
            
            public const int bottom_configurations = 2131230757;
            
            public const int brief_description = 2131230759;
            
            public const int cancel = 2131230748;
            
            public const int caption = 2131230934;
            
            public const int checking_for_updates = 2131230900;
            
            public const int colour = 2131230828;
            
            public const int colours = 2131230868;
            
            public const int comment = 2131230884;
            
            public const int confirm_deletion = 2131230760;
            
            public const int confirmation = 2131230808;
            
            public const int connect = 2131230922;
            
            public const int copy = 2131230753;
            
            public const int copy_position = 2131230791;
            
            public const int create_demo_project = 2131230811;
            
            public const int decompressing = 2131230954;
            
            public const int delete = 2131230739;
            
            public const int deleted = 2131230914;
            
            public const int description = 2131230732;
            
            public const int details = 2131230815;
            
            public const int device_available = 2131230946;
            
            public const int devices = 2131230921;
            
            public const int devices_available = 2131230779;
            
            public const int dimension = 2131230878;
            
            public const int dimension_change = 2131230895;
            
            public const int dimension_change_threshold_was_exceeded_by = 2131230906;
            
            public const int dimension_change_treshold = 2131230797;
            
            public const int dimension_input = 2131230883;
            
            public const int dimensions = 2131230728;
            
            public const int disconnect = 2131230916;
            
            public const int discount = 2131230942;
            
            public const int discounts = 2131230941;
            
            public const int display_element_dimensions_tab = 2131230801;
            
            public const int display_info = 2131230803;
            
            public const int display_profile_colour = 2131230800;
            
            public const int do_you_really_want_to_delete_the_project = 2131230832;
            
            public const int do_you_really_want_to_delete_this_item = 2131230809;
            
            public const int do_you_want_to_delete_the_current_photo = 2131230896;
            
            public const int do_you_want_to_discard_the_current_photo = 2131230949;
            
            public const int do_you_want_to_reset_all_values_to_the_original_value = 2131230894;
            
            public const int done = 2131230770;
            
            public const int door = 2131230743;
            
            public const int door_hardware = 2131230764;
            
            public const int door_package = 2131230765;
            
            public const int edit_position_dimensions = 2131230799;
            
            public const int edited = 2131230915;
            
            public const int element = 2131230819;
            
            public const int element_dimension = 2131230737;
            
            public const int element_dimensions = 2131230786;
            
            public const int element_sizes_in_red = 2131230923;
            
            public const int elevation_picture = 2131230937;
            
            public const int enter_value = 2131230806;
            
            public const int error = 2131230821;
            
            public const int error_while_exporting = 2131230892;
            
            public const int error_while_updating = 2131230890;
            
            public const int estimation = 2131230940;
            
            public const int evaluation = 2131230943;
            
            public const int fields = 2131230858;
            
            public const int fillings = 2131230762;
            
            public const int font = 2131230870;
            
            public const int format = 2131230874;
            
            public const int framing = 2131230730;
            
            public const int friday = 2131230843;
            
            public const int gather_files = 2131230889;
            
            public const int gathering_files = 2131230903;
            
            public const int go_to_position = 2131230849;
            
            public const int hardware = 2131230767;
            
            public const int hints = 2131230805;
            
            public const int if_you_cancel_all_changes_get_lost_cancel_anyway = 2131230882;
            
            public const int inch = 2131230785;
            
            public const int incorrect_dimension = 2131230919;
            
            public const int info = 2131230807;
            
            public const int information = 2131230741;
            
            public const int inserts = 2131230731;
            
            public const int installation_place = 2131230723;
            
            public const int invalid_dimension_input = 2131230822;
            
            public const int italic = 2131230872;
            
            public const int just_now = 2131230944;
            
            public const int laser = 2131230930;
            
            public const int laser_off = 2131230929;
            
            public const int laser_on = 2131230928;
            
            public const int last_updated = 2131230788;
            
            public const int last_uploaded = 2131230810;
            
            public const int less_than_the_element_dimension = 2131230958;
            
            public const int library_name = 2131230720;
            
            public const int load_others = 2131230925;
            
            public const int loading_picture = 2131230881;
            
            public const int measure_device = 2131230778;
            
            public const int measurement_unit = 2131230802;
            
            public const int measuring_devices = 2131230917;
            
            public const int medium = 2131230782;
            
            public const int metric = 2131230784;
            
            public const int monday = 2131230839;
            
            public const int more = 2131230738;
            
            public const int name = 2131230774;
            
            public const int name_already_exists = 2131230851;
            
            public const int name_already_exists_in_this_phase = 2131230910;
            
            public const int new_ = 2131230740;
            
            public const int new_note = 2131230866;
            
            public const int new_position = 2131230850;
            
            public const int new_scan = 2131230793;
            
            public const int no = 2131230772;
            
            public const int no_comments_available = 2131230864;
            
            public const int no_devices = 2131230918;
            
            public const int no_fields_in_height_determined = 2131230853;
            
            public const int no_fields_in_width_determined = 2131230854;
            
            public const int no_internet_connection_available = 2131230891;
            
            public const int no_name = 2131230852;
            
            public const int no_name_entered = 2131230909;
            
            public const int no_photos_assigned_to_this_project_yet = 2131230908;
            
            public const int no_photos_available = 2131230907;
            
            public const int no_picture_selected = 2131230750;
            
            public const int no_position_selected = 2131230816;
            
            public const int no_position_template_selected = 2131230911;
            
            public const int no_template = 2131230861;
            
            public const int not_uploaded = 2131230953;
            
            public const int not_yet_updated = 2131230834;
            
            public const int note = 2131230933;
            
            public const int notice = 2131230926;
            
            public const int ok = 2131230777;
            
            public const int one = 2131230888;
            
            public const int options = 2131230775;
            
            public const int original = 2131230780;
            
            public const int overview = 2131230818;
            
            public const int password = 2131230950;
            
            public const int password_invalid = 2131230952;
            
            public const int phase = 2131230912;
            
            public const int photo = 2131230935;
            
            public const int photo_selction = 2131230879;
            
            public const int picture = 2131230792;
            
            public const int picture_description = 2131230867;
            
            public const int picture_size_limit_for_export = 2131230798;
            
            public const int pictures_from_projects = 2131230936;
            
            public const int please_enter_password = 2131230951;
            
            public const int please_enter_password_for_project = 2131230959;
            
            public const int please_hit_the_camera_icon_in_the_top_right_corner_in_order_to_select_a_photo = 2131230751;
            
            public const int please_select_a_position_to_be_edited = 2131230817;
            
            public const int please_touch_the_plus_symbol_in_order_to_add_a_comment = 2131230865;
            
            public const int position = 2131230827;
            
            public const int position_no = 2131230855;
            
            public const int positions = 2131230831;
            
            public const int previous_photo = 2131230734;
            
            public const int price_per_unit = 2131230938;
            
            public const int print = 2131230761;
            
            public const int print_text = 2131230824;
            
            public const int project = 2131230826;
            
            public const int project_already_exists_do_you_want_to_overwrite_it = 2131230887;
            
            public const int project_existing = 2131230886;
            
            public const int project_folder = 2131230735;
            
            public const int project_successfully_uploaded = 2131230905;
            
            public const int projects = 2131230726;
            
            public const int qty_height = 2131230859;
            
            public const int qty_width = 2131230860;
            
            public const int quantity = 2131230729;
            
            public const int raise_quantity = 2131230790;
            
            public const int redo = 2131230776;
            
            public const int restore = 2131230804;
            
            public const int sash_profiles = 2131230756;
            
            public const int saturday = 2131230844;
            
            public const int save = 2131230747;
            
            public const int save_changes = 2131230880;
            
            public const int save_in_album = 2131230754;
            
            public const int select_photo = 2131230733;
            
            public const int select_picture = 2131230829;
            
            public const int select_projects = 2131230835;
            
            public const int select_template = 2131230863;
            
            public const int selection = 2131230932;
            
            public const int send_by_email = 2131230823;
            
            public const int service_url = 2131230794;
            
            public const int set_type = 2131230857;
            
            public const int site_dimensions = 2131230724;
            
            public const int size = 2131230875;
            
            public const int small = 2131230781;
            
            public const int split = 2131230820;
            
            public const int standard = 2131230873;
            
            public const int successfully_uploaded = 2131230897;
            
            public const int sunday = 2131230845;
            
            public const int swipe_down_to_update = 2131230899;
            
            public const int system = 2131230727;
            
            public const int take_photo = 2131230736;
            
            public const int take_picture = 2131230830;
            
            public const int templates = 2131230862;
            
            public const int text = 2131230745;
            
            public const int text_input = 2131230924;
            
            public const int text_properties = 2131230869;
            
            public const int the_element_size_of_this_position_can_only_be_edited_by_logikal = 2131230927;
            
            public const int the_sum_of_partial_dimensions_is_greater_than_the_total_dimension = 2131230814;
            
            public const int the_total_dimension_is = 2131230957;
            
            public const int there_is_a_negative_dimension_invalid_dimensions_will_be_ignored_when_creating_export_files = 2131230920;
            
            public const int there_is_a_negative_dimension_when_exporting_to_logikal_this_dimension_will_be_ignored = 2131230931;
            
            public const int thursday = 2131230842;
            
            public const int ticketid = 2131230787;
            
            public const int today_at = 2131230836;
            
            public const int total_price = 2131230939;
            
            public const int touch_the_camera_icon_in_order_to_select_a_picture = 2131230825;
            
            public const int tuesday = 2131230840;
            
            public const int type = 2131230856;
            
            public const int unable_to_upload_project = 2131230904;
            
            public const int undo = 2131230893;
            
            public const int unfinished = 2131230945;
            
            public const int update_failed = 2131230898;
            
            public const int update_impossible = 2131230902;
            
            public const int updated = 2131230833;
            
            public const int updating = 2131230901;
            
            public const int upload = 2131230752;
            
            public const int uploaded = 2131230749;
            
            public const int uploading = 2131230773;
            
            public const int user_settings = 2131230796;
            
            public const int version = 2131230795;
            
            public const int wall_section = 2131230742;
            
            public const int wall_section_selection = 2131230769;
            
            public const int warning = 2131230956;
            
            public const int warnings = 2131230768;
            
            public const int wednesday = 2131230841;
            
            public const int window = 2131230744;
            
            public const int window_hardware = 2131230766;
            
            public const int without = 2131230913;
            
            public const int yes = 2131230771;
            
            public const int yesterday_at = 2131230837;
            
            public const int you_entered_all_partial_dimensions_therefore_the_total_dimension_results_automatically_from_the_partial_dimensions = 2131230813;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
        
        public class Style {
            
            public const int ActionBar_Solid_Nordator = 2131361795;
            
            public const int ActionBar_Transparent_Nordator = 2131361796;
            
            public const int ActionBarTabStyle_Nordator = 2131361799;
            
            public const int ActionButton_CloseMode_Nordator = 2131361802;
            
            public const int DropDownListView_Nordator = 2131361798;
            
            public const int DropDownNav_Nordator = 2131361800;
            
            public const int PopupMenu_Nordator = 2131361797;
            
            public const int ProgressBar_Nordator = 2131361801;
            
            public const int Theme_Nordator = 2131361794;
            
            public const int Theme_Nordator_Widget = 2131361803;
            
            public const int Theme_Setup = 2131361793;
            
            public const int Theme_Splash = 2131361792;
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
        
        public class Xml {
            
            public const int CalcKeyboard = 2131099648;
            
            public const int pref = 2131099649;
            
            public const int preferences = 2131099650;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
