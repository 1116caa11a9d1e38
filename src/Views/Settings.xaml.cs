/*
 * A settings page that fills three entry fields with a name, working hours and minimum working
 * hours from SecureStorage when it is built, and writes them back when the save button is clicked.
 * Saving stops with a warning at the first failed check: empty name, or either hours field not
 * parsing as a double.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeInOffice.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : ContentPage
    {
        public Settings()
        {
            InitializeComponent();
            // LoadData writes to the entries, so InitializeComponent must run first; being async
            // void, it returns before the stored values arrive.
            LoadData();
        }
        private async void SaveBtn_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(entName.Text))
            {
                await DisplayAlert("Warning!", "Please enter a valid name.", "OK");
                return;
            }
            // The parsed number is discarded: only the check matters, and the raw text (e.g.
            // "8.5") is what gets stored.
            if (!double.TryParse(entWorkingHours.Text, out _))
            {
                await DisplayAlert("Warning!", "Please enter a valid number of working hours.", "OK");
                return;
            }
            if (!double.TryParse(entMinimumWorkingHours.Text, out _))
            {
                await DisplayAlert("Warning!", "Please enter a valid number of minimum working hours.", "OK");
                return;
            }
            // These keys must match the ones LoadData reads, or saved values won't reappear.
            await SecureStorage.SetAsync("username", entName.Text);
            await SecureStorage.SetAsync("workingHours", entWorkingHours.Text);
            await SecureStorage.SetAsync("minimumworkingHours", entMinimumWorkingHours.Text);
            await DisplayAlert("Message", "Settings saved successfully.", "OK");
        }


        private async void LoadData()
        {
            var name = await SecureStorage.GetAsync("username");
            var wh = await SecureStorage.GetAsync("workingHours");
            var minimumWorkingHours = await SecureStorage.GetAsync("minimumworkingHours");

            // A missing key comes back as null, so on first launch every field shows empty.
            entName.Text = name != null ? name : string.Empty;
            entWorkingHours.Text = wh != null ? wh : string.Empty;
            entMinimumWorkingHours.Text = minimumWorkingHours != null ? minimumWorkingHours : string.Empty ;
        }
    }
}
