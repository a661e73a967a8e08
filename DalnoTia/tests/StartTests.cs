/*
 * Checks start-up for both app types. The customer test starts the app through Launcher from
 * MainActivity's assembly and compares everything printed to the console while it runs. The
 * workshop test builds App with WORKSHOP directly and inspects the resulting page tree and
 * OneSignal's app id.
 */
using System;
using System.IO;
using Android.App;
using Com.OneSignal;
using DalnoTia.Droid;
using Xamarin.Forms;
using Xunit;

namespace DalnoTia.Tests
{
    public class StartTests
    {
        [Fact]
        public void CustomerAppShowsTheCustomerPortalAndRegistersForItsPush()
        {
            // Console.Out is kept so the finally block can put it back; otherwise later tests
            // would keep writing into this StringWriter.
            var stdout = Console.Out;
            var console = new StringWriter();
            Console.SetOut(console);
            try
            {
                Launcher.Start(typeof(MainActivity).Assembly);
            }
            finally
            {
                Console.SetOut(stdout);
            }

            // The last printed line ends with a newline, so Split yields a trailing empty element,
            // which is why the expected array ends with "".
            var lines = console.ToString().Split(Environment.NewLine);
            Assert.Equal(new[]
            {
                "OneSignal: registered with YOUR_CUSTOMER_ONESIGNAL_APP_ID",
                "OneSignal: notifications cleared",
                "NavigationPage",
                "  WebViewPage",
                "    WebView https://customer.portal.example/Landing.aspx?site=app&v=2.0",
                ""
            }, lines);
        }

        [Fact]
        public void WorkshopAppShowsTheWorkshopPortalAndRegistersForItsPush()
        {
            // Forms is initialised with a fresh MainActivity before App is built, as
            // MainActivity.OnCreate does before LoadApplication.
            Forms.Init(new MainActivity(), null);

            var app = new App(BelderixAppType.WORKSHOP);

            // Both casts fail the test unless MainPage is a NavigationPage whose current page is a
            // WebViewPage.
            var page = Assert.IsType<WebViewPage>(((NavigationPage)app.MainPage).CurrentPage);
            var source = Assert.IsType<UrlWebViewSource>(((WebView)page.Content).Source);
            Assert.Equal("https://workshop.portal.example/Default.aspx?wssite=app&v=2.0", source.Url);
            Assert.Equal("YOUR_WORKSHOP_ONESIGNAL_APP_ID", OneSignal.Current.AppId);
        }
    }
}
