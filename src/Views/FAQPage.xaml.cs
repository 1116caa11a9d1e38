/*
 * Code-behind for the FAQ page; it only loads the layout defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeInOffice.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQPage : ContentPage
    {
        public FAQPage()
        {
            InitializeComponent();
        }
    }
}
