/*
 * Toggles the page between clocked-in and clocked-out states, with a shared exit flag tracking
 * which state is current, and schedules or cancels reminder notifications to match. The
 * constructor binds the view model and starts Init, which restores the clocked-in state from the
 * last stored time log. Clicking In starts timing and schedules two reminders. Clicking Out asks
 * for confirmation, then stops timing and cancels both reminders.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.SfChart.XForms;
using TimeInOffice.Models;
using TimeInOffice.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.LocalNotifications;
using TimeInOffice.Helper;

namespace TimeInOffice.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : ContentPage
    {
        HomeViewModel _viewModel = new HomeViewModel();
        int c = 0;
        SfChart chart = new SfChart();
        List<WorkingAndPendingHoursModel> chartDataList = new List<WorkingAndPendingHoursModel>();
        public Home()
        {
            InitializeComponent();
            BindingContext = _viewModel;
            outBtn.IsVisible = false;
            // Init is not awaited, so the page appears before the database check finishes; any
            // exception it raises is swallowed by its own catch.
            Init();
        }
       
        private async Task Init()
        {
            try
            {
                var timeLogs = await App.Database.GetAllTimeLogs();
                if (timeLogs.Count > 0)
                {
                    var lastTimeLog= await App.Database.GetLastTimeLog();
                    // An out time of DateTime.MinValue means the last log was never closed, so the
                    // user is treated as still clocked in.
                    if(DateTime.MinValue == lastTimeLog.OutTime)
                    {
                        GlobleVariables.IsExited = false;
                    }
                    if(!GlobleVariables.IsExited)
                    {
                        _viewModel.TotalTimer();
                        inBtn.IsVisible = false;
                        outBtn.IsVisible = true;
                    }
                }
            }
            catch (Exception)
            {
            }

        }
        async void InAndOut_Clicked(object sender, EventArgs e)
        {

            if(GlobleVariables.IsExited)
            {
                inBtn.IsVisible = false;
                outBtn.IsVisible = true;
                _viewModel.ImInTapped();
                GlobleVariables.IsExited = false;
                string minWorkPerDay = await SecureStorage.GetAsync("minimumworkingHours");
                // The stored value is divided by 5 and truncated to whole hours, for example 42
                // becomes 8.4 and then 8.
                int workingHours = (int)(double.Parse(await SecureStorage.GetAsync("workingHours"))/5);
                // The notification ids 101 and 102 must match the ids cancelled on clock-out.
                CrossLocalNotifications.Current.Show("Hello TIO", "You have completed " + minWorkPerDay +" hours so far today!", 101, DateTime.Now.AddHours(double.Parse(minWorkPerDay)));
                CrossLocalNotifications.Current.Show("Hello TIO", "You have completed " + workingHours.ToString() + " hours so far today!", 102, DateTime.Now.AddHours(workingHours));
            }
            else
            {
                var isNext= await DisplayAlert("Message", "Are you done for today?", "Yes", "No");
                // Only a Yes answer clocks out. No leaves the buttons, timer and reminders
                // unchanged.
                if (isNext)
                {
                    inBtn.IsVisible = true;
                    outBtn.IsVisible = false;
                    _viewModel.ImOutTapped();
                    CrossLocalNotifications.Current.Cancel(101);
                    CrossLocalNotifications.Current.Cancel(102);
                    GlobleVariables.IsExited = true;
                }

            }
        }

        private async void ShowAddMissingTimesPopup(object sender, EventArgs e)
        {
            var addMissingTimesPopup = new AddMissingTimesPopup(null);
            addMissingTimesPopup.Show();
        }
    }
}
