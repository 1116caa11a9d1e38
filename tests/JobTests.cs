/*
 * Runs the app end to end through the console host: each test installs it with chosen name, hours
 * and time logs, drives it with text commands (tap, type, set, swipe, answer, wait) and by going
 * to pages by their menu titles, and checks the screen text that comes back along with secure
 * storage, the database and the scheduled notifications. Dates are built from today, so the
 * expected text moves with the day the tests run.
 */
using System;
using System.Globalization;
using System.Linq;
using Plugin.LocalNotifications;
using TimeInOffice.Models;
using Xamarin.Essentials;
using Xunit;
using static TimeInOffice.Tests.Phone;

namespace TimeInOffice.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Read once when the class is first used, so a run that crosses midnight compares against
        /// the earlier day.
        /// </summary>
        static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// Uses the current culture; e.g. 17 Dec 2026 gives "Thu, 17 Dec 2026" under an English
        /// culture, and yyy still prints all four year digits.
        /// </summary>
        static string Day(DateTime date) => date.ToString("ddd, dd MMM yyy");

        /// <summary>
        /// Compares week numbers only, with weeks starting on Sunday and week 1 holding 1 January;
        /// e.g. in 2026, Thursday 1 January is week 1 and Sunday 4 January starts week 2. The year
        /// is ignored, so a day a year back with the same number also passes.
        /// </summary>
        static bool ThisWeek(DateTime date)
        {
            var calendar = new CultureInfo("en-US").Calendar;
            return calendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Sunday) == calendar.GetWeekOfYear(Today, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
        }

        [Fact]
        public void FirstStartAsksForEachFieldThenOpensHome()
        {
            var phone = Install(name: null);
            Assert.Contains("== CaptureUsernameAndWh ==", phone.Screen);
            // The checks run in the order name, weekly hours, minimum daily hours; each failure
            // shows an alert that must be answered before the next action.
            Assert.Contains("Please enter a valid name.", phone.Act("tap Next"));
            phone.Act("answer OK");
            phone.Act("type entName Ann");
            Assert.Contains("Please enter a valid number of working hours.", phone.Act("tap Next"));
            phone.Act("answer OK");
            phone.Act("type entWorkingHours forty");
            Assert.Contains("Please enter a valid number of working hours.", phone.Act("tap Next"));
            phone.Act("answer OK");
            phone.Act("type entWorkingHours 40");
            Assert.Contains("Please enter a valid number of minimum working hours.", phone.Act("tap Next"));
            phone.Act("answer OK");
            Assert.Null(SecureStorage.GetAsync("username").Result);

            phone.Act("type entMinWorkingHours 8");
            Assert.Contains("== Home ==", phone.Act("tap Next"));
            Assert.Equal("40", SecureStorage.GetAsync("workingHours").Result);
            // A second start with the stored values skips the capture page.
            Assert.Contains("== Home ==", Start().Screen);
        }

        [Fact]
        public void HomeCountsOnlyThisWeeksClosedLogs()
        {
            // A day in an earlier year that ThisWeek still accepts; Home must leave its log out,
            // as it does last week's five hours.
            var lastYear = Enumerable.Range(1, 400).Select(d => Today.AddDays(-d)).First(d => d.Year < Today.Year && ThisWeek(d));
            var phone = Install(logs: new[] { Log(Today.AddHours(1), Today.AddHours(3)), Log(Today.AddDays(-7).AddHours(1), Today.AddDays(-7).AddHours(6)), Log(lastYear.AddHours(1), lastYear.AddHours(4)) });
            Assert.Contains("! Ann\n" + Day(DateTime.Now), phone.Screen);
            // Only today's two hours count: with 40 weekly hours that leaves 38:00, and 2 of 40 is
            // 5% completed against 95% pending.
            Assert.Contains("Completed in this week\n02:00\nRemaining in this week\n38:00", phone.Screen);
            Assert.Contains("Pending for this week: 95%\nCompleted in this week: 5%", phone.Screen);
        }

        [Fact]
        public void ClockInCountsAndClockOutAsksThenSaves()
        {
            var phone = Install(weeklyHours: "37.5", dailyHours: "7.5");
            Assert.Contains("outBtn", phone.Act("tap inBtn"));
            var open = App.Database.GetLastTimeLog().Result;
            Assert.InRange(DateTime.Now - open.InTime, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            var due = CrossLocalNotifications.Current.Scheduled.OrderBy(n => n.Id).Select(n => (n.Id, Math.Round((n.NotifyTime - open.InTime).TotalHours, 1)));
            // Two reminders from clock-in: id 101 at the 7.5 daily hours, id 102 half an hour
            // earlier.
            Assert.Equal(new[] { (101, 7.5), (102, 7.0) }, due);
            // The wait runs 1.5 s plus the time for the loop to go idle, so the counter may read
            // from one to four seconds.
            Assert.Matches(@"So far today\n00:00:0[1-4]\n", phone.Act("wait 1.5"));

            Assert.Contains("Alert: Message: Are you done for today? [Yes] [No]", phone.Act("tap outBtn"));
            Assert.Contains("outBtn", phone.Act("answer No"));
            Assert.NotNull(App.Database.GetLastTimeLog().Result);

            phone.Act("tap outBtn");
            Assert.Contains("inBtn", phone.Act("answer Yes"));
            // The toast may be printed with the answer's screen or during the wait, so both texts
            // are searched.
            Assert.Contains("Toast: Goodbye! See you again..", phone.Screen + phone.Act("wait 1.5"));
            Assert.Null(App.Database.GetLastTimeLog().Result);
            // Clocking out closes the open log and cancels both reminders; the idle counter then
            // shows hours and minutes only.
            Assert.Empty(CrossLocalNotifications.Current.Scheduled);
            Assert.Matches(@"So far today\n00:00\n", phone.Act("wait 1"));
        }

        [Fact]
        public void StartWithAnOpenLogResumesTheCounter()
        {
            var inTime = DateTime.Now.AddHours(-1);
            var phone = Install(logs: Log(inTime));
            // Only an in time makes an open log; its hh:mm tt form is 12-hour, e.g. 14:05 shows as
            // 02:05 PM.
            Assert.Contains("Today in time\n" + inTime.ToString("hh:mm tt"), phone.Act("wait 1"));
            // The resumed counter starts from the hour already passed, and the out button is the
            // first numbered element.
            Assert.Matches(@"So far today\n01:00:0\d\n\[1\] outBtn", phone.Screen);
        }

        [Fact]
        public void MissingDayNeedsOutAfterInThenSaves()
        {
            var yesterday = Today.AddDays(-1);
            var phone = Install();
            Assert.Contains("Add missing time", phone.Act("tap Add missing date"));
            phone.Act("set seletedDate " + yesterday.ToString("yyyy-MM-dd"));
            phone.Act("set selectedInTime 09:00");
            phone.Act("set selectedOutTime 09:00");
            // Equal in and out times are refused: out must be strictly later.
            Assert.Contains("Out time should be greater than In time.", phone.Act("tap Save"));
            phone.Act("answer OK");
            Assert.Empty(App.Database.GetAllTimeLogs().Result);

            phone.Act("set selectedOutTime 17:30");
            // 09:00 to 17:30 is 8:30, counted only when yesterday falls in this week; on a Sunday,
            // yesterday is Saturday of the previous week and the total stays 00:00.
            Assert.Contains("Completed in this week\n" + (ThisWeek(yesterday) ? "08:30" : "00:00"), phone.Act("tap Save"));
            var log = App.Database.GetAllTimeLogs().Result.Single();
            Assert.Equal((yesterday.AddHours(9), yesterday.AddHours(17.5)), (log.InTime, log.OutTime));

            phone.Act("tap Add missing date");
            Assert.Contains("== Home ==", phone.Act("tap Close"));
        }

        [Fact]
        public void WorkingHistoryShowsADayARowAndFiltersByBothBounds()
        {
            var (first, second, third) = (Today.AddDays(-3), Today.AddDays(-2), Today.AddDays(-1));
            var phone = Install(logs: new[]
            {
                Log(first.AddHours(9), first.AddHours(12)),
                Log(second.AddHours(9), second.AddHours(12)),
                Log(second.AddHours(13), second.AddHours(14.5)),
                Log(third.AddHours(8), third.AddHours(16))
            });
            phone.Go("Working history");
            Assert.Contains("Week of the year", phone.Screen);
            // The day with two logs appears as exactly one row, with their 3:00 and 1:30 summed to
            // 04:30.
            Assert.Single(phone.Screen.Split(Day(second)).Skip(1));
            Assert.Contains(Day(second) + "  04:30", phone.Screen);

            // The days on both bounds are kept: the second and third days stay, the first drops
            // out.
            phone.Act("set startFrom " + second.ToString("yyyy-MM-dd"));
            phone.Act("set toEnd " + third.ToString("yyyy-MM-dd"));
            phone.Act("tap Filter");
            Assert.DoesNotContain(Day(first), phone.Screen);
            Assert.Contains(Day(second), phone.Screen);
            Assert.Contains(Day(third) + "  08:00", phone.Screen);
        }

        [Fact]
        public void SwipedRowsEditAndDeleteTheirDay()
        {
            var day = Today.AddDays(-1);
            var phone = Install(logs: new[] { Log(day.AddHours(9), day.AddHours(17)), Log(day.AddHours(18), day.AddHours(19)) });
            phone.Go("Working history");
            // Row numbers are looked up by the day's text, since they change with each screen; a
            // left swipe reveals the edit target, a right swipe the delete one.
            phone.Act($"swipe {phone.Number(Day(day))} left");
            phone.Act($"tap {phone.Number("\uf303")}");
            Assert.Contains("Edit in / out time", phone.Screen);
            Assert.Contains("selectedInTime = 09:00", phone.Screen);
            phone.Act("set selectedInTime 08:00");
            // Moving the first log to 08:00 makes it 9 hours; with the 1-hour evening log the
            // day's row reads 10:00.
            Assert.Contains(Day(day) + "  10:00", phone.Act("tap Save"));

            phone.Act($"swipe {phone.Number(Day(day))} right");
            phone.Act($"tap {phone.Number("\uf1f8")}");
            Assert.Contains("Do you want to delete this record?", phone.Screen);
            Assert.Contains(Day(day), phone.Act("answer No"));
            Assert.Equal(day.AddHours(8), App.Database.GetAllTimeLogs().Result.First().InTime);

            phone.Act($"swipe {phone.Number(Day(day))} right");
            phone.Act($"tap {phone.Number("\uf1f8")}");
            Assert.DoesNotContain(Day(day), phone.Act("answer Yes"));
            // Yes removes both logs of the day, not just one.
            Assert.Empty(App.Database.GetAllTimeLogs().Result);
        }

        [Fact]
        public void TimeLogsListsTheRecordsAndDeletesOne()
        {
            var phone = Install();
            App.Database.SaveItemAsync(new TimeRecord { datetime = "17/12/2026 09:00", inorout = "In" }).Wait();
            App.Database.SaveItemAsync(new TimeRecord { datetime = "17/12/2026 17:00", inorout = "Out" }).Wait();
            phone.Go("Time logs");
            Assert.Contains("17/12/2026 09:00  -  In", phone.Screen);
            Assert.Contains("Do you need to delete this record?", phone.Act($"tap {phone.Number("delete.png")}"));
            Assert.DoesNotContain("09:00", phone.Act("answer Yes"));
            // Only the In record is deleted; the Out record stays.
            Assert.Equal("Out", App.Database.GetItemsAsync().Result.Single().inorout);
        }

        [Fact]
        public void SettingsChecksLikeTheFirstPageAndHomeUsesTheNewHours()
        {
            var phone = Install(weeklyHours: "40");
            phone.Go("Settings");
            Assert.Contains("entName = Ann\nWorking hours per week\n[2] entWorkingHours = 40\nMinimum Working hours per day\n[3] entMinimumWorkingHours = 8", phone.Screen);
            // With no value after the name the entry is set to empty text, the first case the
            // hours check refuses.
            phone.Act("type entWorkingHours");
            Assert.Contains("Please enter a valid number of working hours.", phone.Act("tap Save"));
            phone.Act("answer OK");
            phone.Act("type entWorkingHours forty");
            Assert.Contains("Please enter a valid number of working hours.", phone.Act("tap Save"));
            phone.Act("answer OK");
            Assert.Equal("40", SecureStorage.GetAsync("workingHours").Result);

            phone.Act("type entWorkingHours 20");
            Assert.Contains("Settings saved successfully.", phone.Act("tap Save"));
            phone.Act("answer OK");
            phone.Go("Home");
            // With no logs, all of the new 20 weekly hours remain.
            Assert.Contains("Remaining in this week\n20:00", phone.Screen);
        }

        [Fact]
        public void MenuReachesEveryPage()
        {
            var phone = Install();
            foreach (var page in new[] { "Working history", "Time logs", "Settings", "FAQ", "Home" })
            {
                phone.Go(page);
                Assert.Contains($"== {page} ==", phone.Screen);
            }
            phone.Go("FAQ");
            // Four questions: splitting on their marker gives five parts.
            Assert.Equal(4, phone.Screen.Split("Q : ").Length - 1);
            Assert.Contains("Go to Menu > Work history and swipe Left or Right for more options.", phone.Screen);
        }
    }
}
