/*
 * Content page that only loads its XAML-defined components when constructed.
 */
using Xamarin.Forms;

namespace DalnoTia
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
