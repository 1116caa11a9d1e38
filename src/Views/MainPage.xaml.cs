/*
 * Builds the flyout menu from five entries, each pairing a title and icon with a page type; a tap
 * creates a fresh page of that type as the new detail and closes the menu.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TimeInOffice.Models;

namespace TimeInOffice.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();

            menuList.ItemsSource = new List<MasterPageItems>
            {
                new MasterPageItems { Title = "Home", Icon = "home.png", TargetType = typeof(Home) },
                new MasterPageItems { Title = "Working history", Icon = "history.png", TargetType = typeof(WorkingHistory) },
                new MasterPageItems { Title = "Time logs", Icon = "logs.png", TargetType = typeof(LogsHistoryPage) },
                new MasterPageItems { Title = "Settings", Icon = "settings.png", TargetType = typeof(Settings) },
                new MasterPageItems { Title = "FAQ", Icon = "faq.png", TargetType = typeof(FAQPage) }
            };
        }

        private void MenuItem_Tapped(object sender, ItemTappedEventArgs e)
        {
            var item = (MasterPageItems)e.Item;
            // Activator needs a public parameterless constructor on each target type; the new
            // NavigationPage replaces the old detail and its stack, so a page reopened from the
            // menu starts over.
            Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
            IsPresented = false;
        }
    }
}
