/*
 * Lets the user add in and out times for a past day, or edit the times of an existing log. With no
 * log given, the constructor limits the date to yesterday or earlier. With a log, it locks the
 * date, and if one of the two times is still DateTime.MinValue it leaves only the other picker
 * editable. Save builds DateTimes from the date plus the picker times and inserts or updates
 * through App.Database. It then sends "LOAD_DATA" and closes; when both times are written, the out
 * time must come after the in time.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TimeInOffice.Models;
using TimeInOffice.ViewModels;

namespace TimeInOffice.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddMissingTimesPopup : CustomRenderer.CustomPopup
    {
        HomeViewModel homeViewModel = new HomeViewModel();
        TimeRecord TimeRec = new TimeRecord();
        TimeLog TimeLog = new TimeLog();


        /// <summary>
        /// Serves as the marker for a time that has not been recorded yet.
        /// </summary>
        DateTime MinValue = DateTime.MinValue;
        public AddMissingTimesPopup(TimeLog item)
        {
            InitializeComponent();
            BindingContext = homeViewModel;

            lblTitle.Text = "Add missing time";

            // A null item puts the popup in add mode, and Save_Clicked checks the same null to
            // decide between insert and update.
            TimeLog = item;
            if (TimeLog != null)
            {
                seletedDate.Date = TimeLog.InTime.Date;
                seletedDate.IsEnabled = false;
                lblTitle.Text = "Edit in / out time";
                // Only the in time is recorded, so it is shown for editing and the out picker is
                // disabled.
                if (MinValue != TimeLog.InTime && MinValue == TimeLog.OutTime)
                {
                    selectedInTime.Time = TimeLog.InTime.TimeOfDay;
                    selectedOutTime.IsEnabled = false;
                }
                else if (MinValue != TimeLog.OutTime && MinValue == TimeLog.InTime)
                {
                    selectedOutTime.Time = TimeLog.OutTime.TimeOfDay;
                    selectedInTime.IsEnabled = false;
                }
                else
                {
                    selectedInTime.Time = TimeLog.InTime.TimeOfDay;
                    selectedOutTime.Time = TimeLog.OutTime.TimeOfDay;
                }
            }
            else
            {
                // New entries can only be for yesterday or earlier.
                seletedDate.MaximumDate = DateTime.Now.AddDays(-1);
            }
        }


        private void Close_Clicked(object sender, EventArgs e)
        {
            Hide();
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            if (TimeLog == null)
            {
                // The time of day is added as fractional days; 9:30 is 0.3958 days, giving the
                // selected date at 09:30.
                DateTime inTime = DateTime.Parse(seletedDate.Date.AddDays(selectedInTime.Time.TotalDays).ToString());
                DateTime outTime = DateTime.Parse(seletedDate.Date.AddDays(selectedOutTime.Time.TotalDays).ToString());

                if (outTime > inTime)
                {
                    TimeLog saveTimeLog = new TimeLog
                    {
                        InTime = inTime,
                        OutTime = outTime,
                    };

                    await App.Database.SaveTimeLog(saveTimeLog);

                    // Subscribers to "LOAD_DATA" from this popup can reload their data after the
                    // write.
                    MessagingCenter.Send(this, "LOAD_DATA");
                    Hide();
                }
                else
                {
                    await DisplayAlert("Warning", "Out time should be greater than In time.", "OK");
                }
            }
            else if (MinValue != TimeLog.InTime && MinValue == TimeLog.OutTime)
            {
                // Only the in time was recorded, so only InTime is rewritten, with no ordering
                // check.
                DateTime inTime = DateTime.Parse(seletedDate.Date.AddDays(selectedInTime.Time.TotalDays).ToString());
                TimeLog.InTime = inTime;

                await App.Database.UpdateTimeLog(TimeLog);
                MessagingCenter.Send(this, "LOAD_DATA");
                Hide();
            }
            else if (MinValue == TimeLog.InTime && MinValue != TimeLog.OutTime)
            {
                // Only the out time was recorded, so only OutTime is rewritten.
                DateTime outTime = DateTime.Parse(seletedDate.Date.AddDays(selectedOutTime.Time.TotalDays).ToString());
                TimeLog.OutTime = outTime;

                await App.Database.UpdateTimeLog(TimeLog);
                MessagingCenter.Send(this, "LOAD_DATA");
                Hide();
            }
            else
            {
                DateTime inTime = DateTime.Parse(seletedDate.Date.AddDays(selectedInTime.Time.TotalDays).ToString());
                DateTime outTime = DateTime.Parse(seletedDate.Date.AddDays(selectedOutTime.Time.TotalDays).ToString());

                // Both times are written here, so the ordering rule from add mode applies again.
                if (outTime > inTime)
                {
                    TimeLog.InTime = inTime;
                    TimeLog.OutTime = outTime;

                    await App.Database.UpdateTimeLog(TimeLog);

                    MessagingCenter.Send(this, "LOAD_DATA");
                    Hide();
                }
                else
                {
                    await DisplayAlert("Warning", "Out time should be greater than In time.", "OK");
                }
            }


        }
    }
}
