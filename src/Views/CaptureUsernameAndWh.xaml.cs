/*
 * Collects a user name, working hours and minimum working hours, checks them, saves the entered
 * text to secure storage, then makes MainPage the app's root page.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeInOffice.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureUsernameAndWh : ContentPage
    {
        public CaptureUsernameAndWh()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks stop at the first field that is empty or, for the hours, not a number, so one tap shows at most one warning.
        /// </summary>
        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(entName.Text))
            {
                await DisplayAlert("Warning!", "Please enter a valid name.", "OK");
                return;
            }

            // The parsed value is discarded, so any text double.TryParse accepts passes, including
            // negatives such as -3.
            if (!double.TryParse(entWorkingHours.Text, out _))
            {
                await DisplayAlert("Warning!", "Please enter a valid number of working hours.", "OK");
                return;
            }

            if (!double.TryParse(entMinWorkingHours.Text, out _))
            {
                await DisplayAlert("Warning!", "Please enter a valid number of minimum working hours.", "OK");
                return;
            }

            // The entered strings are saved as they are, so code reading these keys must parse the
            // hours again.
            await SecureStorage.SetAsync("username", entName.Text);
            await SecureStorage.SetAsync("workingHours", entWorkingHours.Text);
            await SecureStorage.SetAsync("minimumworkingHours", entMinWorkingHours.Text);


            // Setting MainPage replaces the root instead of pushing a page, so there is no back
            // navigation to this form.
            Application.Current.MainPage = new MainPage();

        }
    }
}
