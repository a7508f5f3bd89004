#pragma warning disable 1591
// Generated from Resources/ by aapt (R.java), as the Xamarin.Android build does.

namespace MelsaVex
{
    public partial class Resource
    {
        public partial class Array
        {
            public const int states = 0x7f040000;
        }

        public partial class Drawable
        {
            public const int logo = 0x7f020000;
            public const int pf_2 = 0x7f020001;
            public const int TORLELINNotesIcon = 0x7f020002;
        }

        public partial class Id
        {
            public const int btnBack = 0x7f08002f;
            public const int btnSave = 0x7f08003b;
            public const int btnSubmit = 0x7f080015;
            public const int imageViewProfile = 0x7f080030;
            public const int imgBack = 0x7f080000;
            public const int imgDonate = 0x7f080021;
            public const int imgEvent = 0x7f080007;
            public const int imgFacebook = 0x7f08000f;
            public const int imgInsta = 0x7f080011;
            public const int imgMenu = 0x7f080006;
            public const int imgTwitter = 0x7f080010;
            public const int lblAbout = 0x7f080034;
            public const int lblAddress = 0x7f08001f;
            public const int lblConstitution = 0x7f080016;
            public const int lblContact1 = 0x7f080017;
            public const int lblContact2 = 0x7f080019;
            public const int lblContact3 = 0x7f08001c;
            public const int lblDate = 0x7f080003;
            public const int lblDesc = 0x7f080023;
            public const int lblElection = 0x7f080012;
            public const int lblFund = 0x7f080036;
            public const int lblLoading = 0x7f080031;
            public const int lblManifesto = 0x7f080035;
            public const int lblMessage = 0x7f080008;
            public const int lblName = 0x7f080032;
            public const int lblNoData = 0x7f080025;
            public const int lblOffice = 0x7f080033;
            public const int lblParty = 0x7f080038;
            public const int lblPhone1 = 0x7f080018;
            public const int lblPhone2 = 0x7f08001a;
            public const int lblPhone3 = 0x7f08001d;
            public const int lblState = 0x7f080037;
            public const int lblText = 0x7f080004;
            public const int lblTitle = 0x7f080002;
            public const int lblWho = 0x7f080022;
            public const int lbl_Header = 0x7f080001;
            public const int listView = 0x7f080026;
            public const int llAddress = 0x7f08001e;
            public const int llChairman3 = 0x7f08001b;
            public const int llContact = 0x7f08000c;
            public const int llDonate = 0x7f08000b;
            public const int llMembership = 0x7f08000d;
            public const int llPB = 0x7f080024;
            public const int llResult = 0x7f08000a;
            public const int llRoot = 0x7f080005;
            public const int llSore = 0x7f080009;
            public const int llreporter = 0x7f08000e;
            public const int menu_constitution = 0x7f08003d;
            public const int menu_inbox = 0x7f080042;
            public const int menu_manifesto = 0x7f08003e;
            public const int menu_notifications = 0x7f08003c;
            public const int menu_send_message = 0x7f080040;
            public const int menu_tell_friend = 0x7f08003f;
            public const int menu_website = 0x7f080041;
            public const int rlRoot = 0x7f08002e;
            public const int spState = 0x7f08002d;
            public const int swEvents = 0x7f080029;
            public const int swMember = 0x7f08002b;
            public const int swMessage = 0x7f080027;
            public const int swNews = 0x7f080028;
            public const int swState = 0x7f08002c;
            public const int swVolunteer = 0x7f08002a;
            public const int txtBranch = 0x7f080020;
            public const int txtName = 0x7f080039;
            public const int txtPhone = 0x7f08003a;
            public const int txtUnit = 0x7f080013;
            public const int txtVotes = 0x7f080014;
        }

        public partial class Layout
        {
            public const int About = 0x7f030000;
            public const int activity_main = 0x7f030001;
            public const int Capture = 0x7f030002;
            public const int Constitution_Screen = 0x7f030003;
            public const int Contacts = 0x7f030004;
            public const int Donate = 0x7f030005;
            public const int Event_Row = 0x7f030006;
            public const int Events = 0x7f030007;
            public const int Notification = 0x7f030008;
            public const int Office = 0x7f030009;
            public const int Profile = 0x7f03000a;
            public const int Profile_Row = 0x7f03000b;
            public const int Register = 0x7f03000c;
            public const int State = 0x7f03000d;
        }

        public partial class Menu
        {
            public const int chapter_menu = 0x7f070000;
        }

        public partial class String
        {
            public const int app_name = 0x7f050000;
            public const int blob_connection = 0x7f050002;
            public const int mobile_backend = 0x7f050001;
        }

        public partial class Style
        {
            public const int MyTheme = 0x7f060000;
        }
    }
}
