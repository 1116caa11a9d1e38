/*
 * Shows how long was worked on each day, using the time logs stored in the app database. LoadData
 * caches every log in TimeLogs, and OrderData turns a list of logs into one summary row per
 * calendar day and binds those rows to itemList. The date filter works on that cache and does not
 * query the database again. Edit and Delete find a row's logs by parsing its formatted Date back
 * to a day. Data reloads after a delete and whenever AddMissingTimesPopup sends LOAD_DATA.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using TimeInOffice.Models;
using TimeInOffice.ViewModels;

namespace TimeInOffice.Views
{
	public partial class WorkingHistory : ContentPage
	{

        HomeViewModel homeViewModel = new HomeViewModel();
        List<WorkHistoryModel> WorkHistoryList = new List<WorkHistoryModel>();
        List<TimeLog> TimeLogs = new List<TimeLog>();
        /// <summary>
        /// The fixed en-US culture supplies the calendar, week rule and first weekday used for week
        /// numbers.
        /// </summary>
        System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-US");

        public WorkingHistory ()
		{
			InitializeComponent ();

            BindingContext = homeViewModel;

            startFrom.MaximumDate = DateTime.Now;
            toEnd.MaximumDate = DateTime.Now;

            MessagingCenter.Subscribe<AddMissingTimesPopup>(this, "LOAD_DATA", (obj) =>
            { 
                LoadData();
            });

            // This call is not awaited, so the list fills in after the constructor returns.
            LoadData();
		}
        
        private async System.Threading.Tasks.Task LoadData()
        {
            TimeLogs = await App.Database.GetAllTimeLogs();
            await OrderData(TimeLogs);
        }

        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            List<TimeLog> filteredList = new List<TimeLog>();
            // The filter only covers logs cached by the last LoadData, and both bounds are
            // inclusive and compared by date alone.
            foreach (TimeLog item in TimeLogs)
            {
                DateTime timeInDate = item.InTime;
                if(timeInDate.Date >= startFrom.Date && timeInDate.Date <= toEnd.Date)
                {
                    filteredList.Add(item);
                }
            }

            await OrderData(filteredList);
        }

        private async System.Threading.Tasks.Task OrderData(List<TimeLog> timeLogList)
        {
            WorkHistoryList = new List<WorkHistoryModel>();
            System.Globalization.Calendar cal = cultureInfo.Calendar;

            if (timeLogList.Count > 0)
            { 
                // Logs are grouped by the date of InTime, so a shift that runs past midnight
                // counts wholly toward the day it started.
                List<List<TimeLog>> lists = timeLogList.GroupBy(u => u.InTime.Date).Select(grp => grp.ToList()).ToList();
                var CalWeekRule = cultureInfo.DateTimeFormat.CalendarWeekRule;
                var FirstDayOfWeek = cultureInfo.DateTimeFormat.FirstDayOfWeek;
                int weekNumber = 0;
                foreach (var list in lists)
                {
                    double total_minutes = 0;
                    bool is_todays_record = false;
                    foreach (var row in list)
                    {
                        // An entry with no OutTime is still open, so it is counted up to now and
                        // then set back to MinValue so the cached log keeps its open state.
                        if (row.OutTime == DateTime.MinValue) 
                        { 
                            row.OutTime = DateTime.Now; 
                            is_todays_record = true; 
                        }

                        // Every row in a group shares one date, so the last row's week number
                        // holds for the whole day.
                        weekNumber = cal.GetWeekOfYear(row.InTime, CalWeekRule, FirstDayOfWeek);
                        total_minutes += row.OutTime.Subtract(row.InTime).TotalMinutes;
                        if (is_todays_record) { row.OutTime = DateTime.MinValue; }
                        is_todays_record = false;
                    }
                    // For example, 150.7 minutes gives "02:30": hours come from truncating
                    // TotalHours, and leftover seconds are dropped.
                    TimeSpan interval = TimeSpan.FromMinutes(total_minutes);
                    WorkHistoryList.Add(new WorkHistoryModel()
                    {
                        Date = list[0].InTime.Date.ToString("ddd, dd MMM yyy"),
                        Hours = string.Format("{0:00}:{1:00}", (int)interval.TotalHours, interval.Minutes),
                        Id = (WorkHistoryList.Count),
                        weekNumber = weekNumber
                    });
                }
            }
            // Rows sort by year and then week, both descending. Days within the same week keep
            // their grouping order.
            itemList.ItemsSource = WorkHistoryList.OrderByDescending(item => DateTime.Parse(item.Date).Year).ThenByDescending(item => item.weekNumber);
        }

        async void Edit(System.Object sender, System.EventArgs e)
        {

            TapGestureRecognizer tapGestureRecognizer = (TapGestureRecognizer)((Label)sender).GestureRecognizers[0];
            var log = (WorkHistoryModel)tapGestureRecognizer.CommandParameter;
            // Find returns only the first log of the tapped day.
            AddMissingTimesPopup popup = new AddMissingTimesPopup(TimeLogs.Find(i => i.InTime.Date.Equals(DateTime.Parse(log.Date).Date)));
            popup.Show();
        }

        async void Delete(System.Object sender, System.EventArgs e)
        {
            if (await DisplayAlert("Confirm", "Do you want to delete this record?", "Yes", "No")) {
                TapGestureRecognizer tapGestureRecognizer = (TapGestureRecognizer)((Label)sender).GestureRecognizers[0];
                var log = (WorkHistoryModel)tapGestureRecognizer.CommandParameter;
                // This removes every log whose InTime falls on the tapped day, and then the page
                // reloads from the database.
                foreach (TimeLog timeLog in TimeLogs.FindAll(i => i.InTime.Date.Equals(DateTime.Parse(log.Date).Date)))
                    await App.Database.DeleteTimeLog(timeLog);
                await LoadData();
            }
        }
    }
}
