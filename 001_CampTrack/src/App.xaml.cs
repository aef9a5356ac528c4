using CampTrack.Views;
using Xamarin.Forms;
using CampTrack.Models;
using System.Threading;

namespace CampTrack
{
    public partial class App : Application
    {
        #region CancellationTokenSource for end of camp
        public static CancellationTokenSource ecb;
        #endregion

        #region Database creation
        static CampTrackDatabase database;

        // Create the database connection as a singleton.
        public static CampTrackDatabase Database
        {
            get
            {
                if (database == null)
                {
                    // Built on first access and reused afterwards. The platform's IFileHelper
                    // decides where the database file lives.
                    database = new CampTrackDatabase(DependencyService.Get<IFileHelper>().GetLocalFilePath("CampTrackSQLite.db3"));
                }
                return database;
            }
        }
        #endregion

        public App()
        {
            InitializeComponent();
            
            // These resources must be set before any page is built, because the shared styles and
            // the header template read these keys through DynamicResource. The colour fields are
            // already set here, since field initialisers run before the constructor body.
            Application.Current.Resources["NavBarBackColor"] = BurntAmber;
            Application.Current.Resources["NavBarTextColor"] = Frost;
            Application.Current.Resources["InfoBarBackColor"] = Bark;
            Application.Current.Resources["InfoBarTextColor"] = Frost;
            Application.Current.Resources["DarkBlue"] = Nightfall;

            NavigationPage mainPage = new NavigationPage(new MainMenuPage());

            // Launch the appropriate startup page based on the platform
            if (Device.RuntimePlatform != "UWP")
            {
                // Every platform except UWP gets the program areas menu instead, so the first page
                // built above is only kept on UWP.
                mainPage = new NavigationPage(new ProgramAreasMenu());
            }

            // The unboxing casts only work because Color values were stored under these keys
            // above; a value of any other type would throw here.
            mainPage.BarBackgroundColor = (Color)Application.Current.Resources["NavBarBackColor"];
            mainPage.BarTextColor = (Color)Application.Current.Resources["NavBarTextColor"];
            MainPage = mainPage;
        }

        #region Colors
        // App start theme colors
        // Primary theme color
        readonly Color Frost = Color.FromRgb(221, 226, 227);

        // Nav bar color
        readonly Color BurntAmber = Color.FromRgb(179, 124, 87);

        // Dark blue accent color
        readonly Color Nightfall = Color.FromRgb(60, 69, 92);

        // Info Bar color
        readonly Color Bark = Color.FromRgb(96, 65, 43);
        #endregion

        #region Staff Week Key
        #region Get Week Key (GetWeekKey)
        /// <summary>
        /// Used to get the value of the Week Key
        /// </summary>
        /// <returns>The value of the WEEKKEY variable, if present.  Otherwise returns
        /// string.empty</returns>
        public static string GetWeekKey()
        {
            if (!Current.Properties.ContainsKey("WEEKKEY"))
            {
                return string.Empty;
            }
            else
            {
                // The cast succeeds only for a stored string or null; any other stored type throws
                // InvalidCastException rather than returning empty.
                return (string)Current.Properties["WEEKKEY"];
            }
        }
        #endregion

        #region Get Staff Nickname (GetStaffName)
        /// <summary>
        /// Used to get the value of the Staff's Nickname
        /// </summary>
        /// <returns>The value of the NICK variable, if present.  Otherwise returns
        /// string.empty</returns>
        public static string GetStaffName()
        {
            if (!Current.Properties.ContainsKey("NICK"))
            {
                return string.Empty;
            }
            else
            {
                // Same cast rule as the week key: a stored non-string value throws.
                return (string)Current.Properties["NICK"];
            }
        }
        #endregion

        #region Get Camp Key (GetCampKey)
        /// <summary>
        /// Used to get the value of the Camp Key
        /// </summary>
        /// <returns>The value of the CAMPKEY variable, if present.  Otherwise returns
        /// string.empty</returns>
        public static string GetCampKey()
        {
            if (!Current.Properties.ContainsKey("CAMPKEY"))
            {
                return string.Empty;
            }
            else
            {
                return (string)Current.Properties["CAMPKEY"];
            }
        }
        #endregion

        #region Get Program Area Key (GetProdgramAreaKey)
        /// <summary>
        /// Used to get the value of the Program Area Key
        /// </summary>
        /// <returns>The value of the AREAKEY variable, if present.  Otherwise returns
        /// string.empty</returns>
        public static string GetProdgramAreaKey()
        {
            if (!Current.Properties.ContainsKey("AREAKEY"))
            {
                return string.Empty;
            }
            else
            {
                return (string)Current.Properties["AREAKEY"];
            }
        }
        #endregion
        #endregion

        #region Log Message
        public static void LogMsg(string message)
        {
            // The platform IFileHelper is looked up again on every call; nothing is cached.
            DependencyService.Get<IFileHelper>().LogMsg(message);
        }
        #endregion

        #region Start and Sleep Events
        // Handle when your app starts
        protected override void OnStart()
        {
        }

        // Handle when your app sleeps
        protected override void OnSleep()
        {
        }

        // Handle when your app resumes
        protected override void OnResume()
        {
        }
        #endregion
    }
}
