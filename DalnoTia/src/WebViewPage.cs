using Xamarin.Forms;

namespace DalnoTia
{
    /// <summary>
    /// Shows the portal at the given address.
    /// </summary>
    public class WebViewPage : ContentPage
    {
        public WebViewPage(string url, BelderixAppType appType)
        {
            Content = new WebView { Source = url };
        }
    }
}
