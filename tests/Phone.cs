using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Plugin.LocalNotifications;
using Rg.Plugins.Popup.Services;
using TimeInOffice.Helper;
using TimeInOffice.Host;
using TimeInOffice.Models;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TimeInOffice.Tests
{
    // The real App on the platform stand-in (stubs/Host), driven by the user's actions.
    public class Phone
    {
        readonly ConsoleHost host = new ConsoleHost();

        // The test thread, a pool thread, runs the app's main loop; the app's database work needs
        // free pool threads beside it at once, as a phone's main thread has.
        static Phone() => ThreadPool.SetMinThreads(8, 8);

        public string Screen { get; private set; }

        // A new install in an empty data folder; the settings are stored unless name is null.
        public static Phone Install(string name = "Ann", string weeklyHours = "40", string dailyHours = "8", params TimeLog[] logs)
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("tio").FullName);
            typeof(App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            if (name != null)
            {
                SecureStorage.SetAsync("username", name);
                SecureStorage.SetAsync("workingHours", weeklyHours);
                SecureStorage.SetAsync("minimumworkingHours", dailyHours);
            }
            foreach (var log in logs)
                App.Database.SaveTimeLog(log).Wait();
            return Start();
        }

        // A new start of the app's process on the data stored so far.
        public static Phone Start()
        {
            GlobleVariables.IsExited = true;
            while (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync();
            CrossLocalNotifications.Current.TakeDue(DateTime.MaxValue);
            var phone = new Phone();
            phone.Screen = phone.host.Start();
            return phone;
        }

        public static TimeLog Log(DateTime inTime, DateTime outTime = default) => new TimeLog { InTime = inTime, OutTime = outTime };

        public string Act(string action) => Screen = host.Act(action);

        // The number that the screen gives to the line that starts with text.
        public string Number(string text) => Regex.Match(Screen, @"\[(\d+)\] " + Regex.Escape(text)).Groups[1].Value;

        public void Go(string page)
        {
            Act("menu");
            Act("tap " + page);
        }
    }
}
