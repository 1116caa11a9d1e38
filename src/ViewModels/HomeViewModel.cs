/*
 * Drives the home screen by showing a greeting, timing the current work session and showing the
 * week's total, the remaining hours and a progress chart. LoadData adds up the closed TimeLog
 * sessions of the current week and measures them against the weekly hours kept in SecureStorage
 * under "workingHours". ImInTapped saves a new open log and starts TotalTimer, which ticks once a
 * second until GlobleVariables.IsExited is set or a newer timer starts. ImOutTapped sets that
 * flag, closes the open log with the current time and reloads the totals. The ticker reads
 * workingHours, totalWeek and avgForWeek, which LoadData fills, so LoadData must finish before a
 * session starts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using TimeInOffice.Helper;
using TimeInOffice.Models;
using TimeInOffice.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TimeInOffice.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        private string _totalTime = "--:--:--";
        private string _inTime = "-- : --";
        private string _outTime = "-- : --";
        private string _dateTimeNow;
        private string _greeting = "";
        /// <summary>
        /// A fixed en-US culture sets the week-numbering rule and first weekday, so the grouping by
        /// week doesn't depend on device settings.
        /// </summary>
        System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-US");
        private string _remainingHours = "-- : --";
        private List<WorkHistoryModel> _listOfWorkHistory = new List<WorkHistoryModel>();
        private List<WorkingAndPendingHoursModel> _chartsData = new List<WorkingAndPendingHoursModel>();
        private string _monday = "";
        private string _tuesday = "";
        private string _wednesday = "";
        private string _thursday = "";
        private string _friday = "";
        private string _saturday = "";
        private string _sunday = "";
        private string _totalInThisWeek = "";
        /// <summary>
        /// Marks an unset in or out time in a TimeLog.
        /// </summary>
        DateTime MinValue = DateTime.MinValue;
        private List<TimeRecord> _timeRecordList = new List<TimeRecord>();
        /// <summary>
        /// Length of the last closed session, set in Finalize.
        /// </summary>
        TimeSpan tp;
        string workingHours;
        /// <summary>
        /// Minutes from this week's closed sessions, set by LoadData. TotalTimer adds the live
        /// session's minutes on top of it.
        /// </summary>
        double totalWeek;
        /// <summary>
        /// The daily target in minutes, the weekly hours spread over five days. For example, 40
        /// hours gives 40 / 5 × 60 = 480.
        /// </summary>
        double avgForWeek;
        List<TimeLog> timeLogs = new List<TimeLog>();
        /// <summary>
        /// Counts TotalTimer starts. Each loop keeps its own number and quits once a newer timer
        /// has started, so only one ticker keeps updating the screen.
        /// </summary>
        int timerRuns;
        public HomeViewModel()
        {
            Today();
            // Recomputes the totals whenever an AddMissingTimesPopup sends LOAD_DATA.
            MessagingCenter.Subscribe<AddMissingTimesPopup>(this, "LOAD_DATA", (obj) =>
            {
                LoadData();
            });
            // This call isn't awaited, so the constructor returns while the totals are still
            // loading.
            LoadData();

        }

        public async Task LoadData()
        {
            IsBusy = true;

            Calendar cal = cultureInfo.Calendar;
            double weeklyTotal = 0;
            CalendarWeekRule myCalendarWeekRule = cultureInfo.DateTimeFormat.CalendarWeekRule;
            DayOfWeek myFirstDOW = cultureInfo.DateTimeFormat.FirstDayOfWeek;

            timeLogs = await App.Database.GetAllTimeLogs();
            workingHours = await SecureStorage.GetAsync("workingHours");            
            avgForWeek = (Convert.ToDouble(workingHours) / 5 )* 60;
            // A log counts toward this week only if its InTime has this week number under the
            // en-US rules and falls in the current year.
            int wn = cal.GetWeekOfYear(DateTime.Now,
                                         myCalendarWeekRule,
                                         myFirstDOW);
            foreach (var timeLog in timeLogs)
            {
                int timeLogWeek = cal.GetWeekOfYear(timeLog.InTime,
                                         myCalendarWeekRule,
                                         myFirstDOW);
                if (wn == timeLogWeek && timeLog.InTime.Year == DateTime.Now.Year)
                {
                    // Skips logs with either time unset, such as the session still running.
                    if (MinValue != timeLog.InTime && MinValue != timeLog.OutTime)
                    {
                        // Each session adds its length rounded to whole minutes. For example,
                        // 09:00 to 17:30 adds 510.
                        weeklyTotal = Convert.ToInt32(timeLog.OutTime.Subtract(timeLog.InTime).TotalMinutes) + (weeklyTotal);
                    }
                }
            }
            TimeSpan times = TimeSpan.FromMinutes(weeklyTotal);
            // Uses total hours, not the hours component, so 2,700 minutes shows as 45:00 rather
            // than 21:00.
            TotalInthisWeek = string.Format("{0:00}:{1:00}", (int)times.TotalHours, times.Minutes);
            totalWeek = weeklyTotal;
            // The percentage of the weekly target done. For example, 1,200 of 40 × 60 = 2,400
            // minutes gives 50 completed and 50 pending.
            double completed = (weeklyTotal / (double.Parse(workingHours) * 60)) * 100;
            double pending = 100 - completed;
            // The weekly chart is built only while no session runs. During a session the ticker's
            // daily chart stays in place.
            if (GlobleVariables.IsExited)
            {
                chartDataList = new List<WorkingAndPendingHoursModel>{
                                new WorkingAndPendingHoursModel{Hours = pending, Lable="Pending for this week"},
                                new WorkingAndPendingHoursModel{Hours = completed, Lable="Completed in this week"}
                };
            }
            // Target minutes minus worked minutes. For example, 2,400 − 1,200 leaves 20:00.
            TimeSpan time = TimeSpan.FromMinutes((double.Parse(workingHours) * 60) - weeklyTotal);
            RemainingHours = string.Format("{0:00}:{1:00}", (int)time.TotalHours, time.Minutes);
            IsBusy = false;
        }
        public List<WorkHistoryModel> WorkHistoryList
        {
            get { return _listOfWorkHistory; }
            set
            {
                _listOfWorkHistory = value;
                OnPropertyChanged("WorkHistoryList");
            }
        }

        /// <summary>
        /// The view hears about a change only when a new list is assigned, because only the setter
        /// raises the notification.
        /// </summary>
        public List<WorkingAndPendingHoursModel> chartDataList
        {
            get { return _chartsData; }
            set
            {
                _chartsData = value;
                OnPropertyChanged("chartDataList");
            }
        }
        public string RemainingHours
        {
            get { return _remainingHours; }
            set
            {
                _remainingHours = value;
                OnPropertyChanged("RemainingHours");
            }
        }
        public string TotalInthisWeek
        {
            get { return _totalInThisWeek; }
            private set
            {
                _totalInThisWeek = value;
                OnPropertyChanged("TotalInthisWeek");
            }
        }
        public string MondayCount
        {
            get { return _monday; }
            private set
            {
                _monday = value;
                OnPropertyChanged("MondayCount");
            }
        }
        public string TuesdayCount
        {
            get { return _tuesday; }
            private set
            {
                _tuesday = value;
                OnPropertyChanged("TuesdayCount");
            }
        }
        public string WednesDayCount
        {
            get { return _wednesday; }
            private set
            {
                _wednesday = value;
                OnPropertyChanged("WednesDayCount");
            }
        }
        public string ThursdayCount
        {
            get { return _thursday; }
            private set
            {
                _thursday = value;
                OnPropertyChanged("ThursdayCount");
            }
        }
        public string FridayCount
        {
            get { return _friday; }
            private set
            {
                _friday = value;
                OnPropertyChanged("FridayCount");
            }
        }
        public string SaturdayCount
        {
            get { return _saturday; }
            private set
            {
                _saturday = value;
                OnPropertyChanged("SaturdayCount");
            }
        }
        public string SundayCount
        {
            get { return _sunday; }
            private set
            {
                _sunday = value;
                OnPropertyChanged("SundayCount");
            }
        }
        public string Greeting
        {
            get { return _greeting; }
            private set
            {
                _greeting = value;
                OnPropertyChanged("Greeting");
            }
        }
        public string DateTimeNow
        {
            get { return _dateTimeNow; }
            private set
            {
                _dateTimeNow = value;
                OnPropertyChanged("DateTimeNow");
            }
        }
        public string TotalTime
        {
            get { return _totalTime; }
            private set
            {
                _totalTime = value;
                OnPropertyChanged("TotalTime");
            }
        }
        public string InTime
        {
            get { return _inTime; }
            private set
            {
                _inTime = value;
                OnPropertyChanged("InTime");
            }
        }
        public string OutTime
        {
            get { return _outTime; }
            private set
            {
                _outTime = value;
                OnPropertyChanged("OutTime");
            }
        }
        /// <summary>
        /// Starts a session by saving a log stamped with the current time and no out time, and only
        /// then starting the ticker. The ticker reads this log back as the newest open one.
        /// </summary>
        internal async void ImInTapped()
        {
            TimeLog timeLog = new TimeLog
            {
                InTime = DateTime.Now,
                DateOnly = DateTime.Now.Date.ToString()
            };
            await App.Database.SaveTimeLog(timeLog);
            StatCounting();
        }
        /// <summary>
        /// Raises the stop flag before Finalize runs, so the ticker's loop ends at its next check.
        /// </summary>
        internal void ImOutTapped()
        {
            StopCounting();
        }
        /// <summary>
        /// Sets the date line and picks the greeting by hour: 2–11 morning, 12–15 afternoon, 16–18
        /// evening, 19–22 night, and "Hello there!" for 23, 0 and 1.
        /// </summary>
        private async void Today()
        {
            DateTimeNow = DateTime.Now.ToString("ddd, dd MMM yyy");
            int hour = DateTime.Now.Hour;
            var username = await SecureStorage.GetAsync("username");            
            // A missing username becomes empty, so the greeting then ends without a name.
            username = username ?? "";
            if (hour >= 2 && hour < 12)
            {
                Greeting = "Good Morning! " + username;
            }
            else if (hour >= 12 && hour < 16)
            {
                Greeting = "Good Afternoon! " + username;
            }
            else if (hour >= 16 && hour < 19)
            {
                Greeting = "Good Evening! " + username;
            }
            else if (hour >= 19 && hour < 23)
            {
                Greeting = "Good Night! " + username;
            }
            else
            {
                Greeting = "Hello there! " + username;
            }
        }
        /// <summary>
        /// The live ticker for the open session. Each pass shows the elapsed time, adds it to the
        /// closed minutes to get the week total and remaining hours, waits a second, then redraws
        /// the daily chart.
        /// </summary>
        public async Task TotalTimer()
        {
            // Takes a fresh run number. A timer started later raises timerRuns, which ends this
            // loop at its next check.
            int run = ++timerRuns;
            // Needs an open log: with none, the query returns null and reading InTime throws.
            TimeLog lastTimeLog = await App.Database.GetLastTimeLog();
            InTime = lastTimeLog.InTime.ToString("hh:mm tt");
            // Weekly target in minutes, e.g. 40 hours gives 2,400.
            double totalWeekInMinutes = (double.Parse(workingHours) * 60);
            // Being a do-while, the loop runs at least one pass even if IsExited is already true.
            // It stops after a pass once the flag is set or a newer run has started.
            do
            {
                var timesp = DateTime.Now.Subtract(lastTimeLog.InTime);
                // TotalHours keeps counting past a day, so 25 hours shows as 25:00:00 instead of
                // wrapping to 01.
                TotalTime = string.Format("{0:00}:{1:00}:{2:00}", (int)timesp.TotalHours, timesp.Minutes, timesp.Seconds);
                TimeSpan times = TimeSpan.FromMinutes(totalWeek + timesp.TotalMinutes);
                TotalInthisWeek = string.Format("{0:00}:{1:00}", (int)times.TotalHours, times.Minutes);
                TimeSpan time = TimeSpan.FromMinutes(totalWeekInMinutes - times.TotalMinutes);
                RemainingHours = string.Format("{0:00}:{1:00}", (int)time.TotalHours, time.Minutes);
                await Task.Delay(1000);
                updateChart(timesp);
            }
            while (!GlobleVariables.IsExited && run == timerRuns);
            // This goodbye shows whenever the loop ends, whether by check-out or because a newer
            // timer took over.
            var toast = DependencyService.Get<Plugin.Toasts.IToastNotificator>();
            var options = new Plugin.Toasts.NotificationOptions
            {
                Title = "Goodbye!",
                Description = "See you again.."
            };
            await toast.Notify(options);
            System.Console.WriteLine("Stoped");
        }
        /// <summary>
        /// Clears the flag first because the loop condition reads it. TotalTimer isn't awaited and
        /// keeps running on its own.
        /// </summary>
        private void StatCounting()
        {
            GlobleVariables.IsExited = false;
            TotalTimer();
        }
        private void StopCounting()
        {
            GlobleVariables.IsExited = true;
            Finalize();
        }
        /// <summary>
        /// Closes the open session: it stamps OutTime with now, shows the session length as hours
        /// and minutes, saves the log and reloads the weekly totals.
        /// </summary>
        private async Task Finalize()
        {
            IsBusy = true;
            DateTime outtime = DateTime.Now;
            OutTime = outtime.ToString("hh:mm tt");
            // Uses the same query as the ticker, so it closes the newest open log.
            TimeLog lastTimeLog = await App.Database.GetLastTimeLog();
            tp = outtime.Subtract(lastTimeLog.InTime);
            TotalTime = string.Format("{0:00}:{1:00}", (int)tp.TotalHours, tp.Minutes);
            lastTimeLog.OutTime = outtime;
            await App.Database.UpdateTimeLog(lastTimeLog);
            // IsExited has to be true when LoadData runs, or LoadData won't rebuild the weekly
            // chart.
            GlobleVariables.IsExited = true;
            await LoadData();
        }
        /// <summary>
        /// Daily progress compares the current session's minutes with avgForWeek. For example, 240
        /// of 480 minutes gives 50 completed and 50 pending. Once past 480, pending goes negative
        /// and one full slice replaces the pair.
        /// </summary>
        async void updateChart(TimeSpan _ts)
        {
            double completed = _ts.TotalMinutes / (avgForWeek) * 100;
            double pending = 100 - completed;
            if (pending < 0)
            {
                chartDataList = new List<WorkingAndPendingHoursModel>{
                                new WorkingAndPendingHoursModel{Hours = 100, Lable="You have completed ideal working hours for today"}
                };
            }
            else
            {
                chartDataList = new List<WorkingAndPendingHoursModel>{
                                new WorkingAndPendingHoursModel{Hours = pending, Lable="Pending for today"},
                                new WorkingAndPendingHoursModel{Hours = completed, Lable="Completed in today"}
                };
            }
        }
    }
}
