// Stand-in for the Rg.Plugins.Popup package, which is not served here. A popup page is a page
// shown over the app's pages; PopupNavigation keeps the stack of open popups, and the platform
// stand-in (stubs/Host) shows the newest one on top.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        protected virtual void OnAppearingAnimationEnd() { }

        protected virtual void OnDisappearingAnimationBegin() { }

        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        internal void SendAppearingAnimationEnd() => OnAppearingAnimationEnd();

        internal void SendDisappearingAnimationBegin() => OnDisappearingAnimationBegin();
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public static class PopupNavigation
    {
        static readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack => popupStack;

        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            popupStack.Add(page);
            page.SendAppearing();
            page.SendAppearingAnimationEnd();
            return Task.CompletedTask;
        }

        public static Task PopAsync(bool animate = true)
        {
            var page = popupStack[popupStack.Count - 1];
            page.SendDisappearingAnimationBegin();
            popupStack.Remove(page);
            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}
