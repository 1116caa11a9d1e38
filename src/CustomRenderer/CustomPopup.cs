/*
 * A modal popup page on a half-transparent dark backdrop that fades its content in and out. The
 * back button and taps on the backdrop don't close it, so callers open it with Show and dismiss it
 * with Hide.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace TimeInOffice.CustomRenderer
{
    public class CustomPopup : PopupPage
    {
        public CustomPopup()
        {
            // The 80 alpha byte in this ARGB value makes the black backdrop about half
            // transparent.
            BackgroundColor = Color.FromHex("#80000000");
        }
        protected override void OnAppearingAnimationEnd()
        {
            Content.FadeTo(1);
        }

        protected override void OnDisappearingAnimationBegin()
        {
            Content.FadeTo(0.5);
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        public async void Show()
        {
            await PopupNavigation.PushAsync(this, true);
        }
        public async void Hide()
        {
            await PopupNavigation.PopAsync(true);
        }
    }
}
