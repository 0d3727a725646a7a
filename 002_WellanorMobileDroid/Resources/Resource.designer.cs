#pragma warning disable 1591
namespace Wellanor.Mobile.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon = 2131165184;
            public const int logo_erp = 2131165185;
            public const int movatix = 2131165186;
            public const int wellanor32 = 2131165187;
        }

        public partial class Id
        {
            public const int btnLogin = 2131230720;
            public const int btnLoginCam = 2131230721;
            public const int icon = 2131230722;
            public const int info_login = 2131230723;
            public const int info_noofmessages = 2131230724;
            public const int info_server = 2131230725;
            public const int info_service = 2131230726;
            public const int label = 2131230727;
            public const int operationProgress = 2131230728;
            public const int txvLoginID = 2131230729;
            public const int txvLoginIDPass = 2131230730;
            public const int txvLoginName = 2131230731;
            public const int txvLoginNameHash = 2131230732;
            public const int txvLoginServer = 2131230733;
            public const int txvVersion = 2131230734;
            public const int web_view = 2131230735;
        }

        public partial class Layout
        {
            public const int apps_resolve_activity = 2131361792;
            public const int browser = 2131361793;
            public const int LoginView = 2131361794;
        }

        public partial class Raw
        {
            public const int ring = 2131492864;
            public const int beep = 2131492865;
        }

        public partial class Xml
        {
            public const int device_admin = 2131623936;
        }
    }
}
