/*
 * Lists stored time records and deletes one after the user confirms. LoadData queries
 * App.Database, binds the results to logList and then hides the busy indicator. The delete handler
 * finds the record through the tapped button's id, removes it and reloads the list.
 */
using System;
using System.Collections.Generic;
using TimeInOffice.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using Plugin.LocalNotifications;

namespace TimeInOffice.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogsHistoryPage : ContentPage
    {
        List<TimeRecord> itemList = new List<TimeRecord>();

        public LogsHistoryPage()
        {
            InitializeComponent();
            LoadData();
        }

        async Task LoadData()
        {
            processIndicator.IsVisible = true;
            itemList = await App.Database.GetItemsAsync();
            logList.ItemsSource = itemList;
            // Keeps the indicator visible for at least two seconds after binding, even when the
            // query returns at once.
            await Task.Delay(2000);
            processIndicator.IsVisible = false;
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            var okCancel = await DisplayAlert("Warning!", "Do you need to delete this record?", "Yes", "No");

            if (okCancel == true)
            {
                // Each row's button must carry its record's id as an int, or the cast fails.
                var id = ((ImageButton)sender).CommandParameter;
                TimeRecord item = await App.Database.GetItemAsyncById((int)id);
                await App.Database.DeleteItemAsync(item);
                // Rebinding a fresh query removes the deleted row from view.
                LoadData();
            }
        }

        private async void Edit_Clicked(object sender, EventArgs e)
        {
            var id = ((ImageButton)sender).CommandParameter;
        }
    }
}
