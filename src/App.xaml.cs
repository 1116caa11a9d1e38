using System;
using System.IO;

using Xamarin.Essentials;

using Xamarin.Forms;
using TimeInOffice.Data;


using Syncfusion.Licensing;

using TimeInOffice.Views;

namespace TimeInOffice
{
    public partial class App : Application
    {
        static WorkingTimeHistoryItemDatabase database;


        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");

            // Loads the shared styles before either page is built, so the implicit styles apply to
            // it.
            InitializeComponent();

            var version = Plugin.VersionTracking.CrossVersionTracking.Current;

            // The start page is chosen once, here: a missing or empty stored user name opens
            // CaptureUsernameAndWh, and any other value opens MainPage.
            string username = SecureStorage.GetAsync("username").Result;

            if ( string.IsNullOrEmpty(username))
                MainPage = new CaptureUsernameAndWh();
            else
                MainPage = new MainPage();

        }
        public static WorkingTimeHistoryItemDatabase Database
        {
            get
            {
                // Created on first access and reused after that.
                if (database == null)
                {
                    database = new WorkingTimeHistoryItemDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TimeStamps.db3"));
                }
                return database;
            }
        }
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            MessagingCenter.Unsubscribe<AddMissingTimesPopup>(this, "LOAD_DATA");
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
