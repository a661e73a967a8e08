/*
 * Starts the app: it picks a portal address and a OneSignal app ID from the app type, opens that
 * address in a WebViewPage inside a NavigationPage, then initializes OneSignal and clears its
 * Android notifications.
 */
using System;
using Xamarin.Forms;
using Com.OneSignal;

namespace DalnoTia
{
    public partial class App : Application
    {
        public App(BelderixAppType appType = BelderixAppType.CUSTOMER)
        {
            InitializeComponent();

            string url = String.Empty;
            string oneSignalAppId = String.Empty;
            // Only WORKSHOP gets the workshop pair; every other value, including the default
            // CUSTOMER, falls through to the customer address and ID.
            if (appType == BelderixAppType.WORKSHOP)
            {
                url = "https://workshop.portal.example/Default.aspx?wssite=app&v=2.0";
                oneSignalAppId = "YOUR_WORKSHOP_ONESIGNAL_APP_ID";
            }
            else
            {
                url = "https://customer.portal.example/Landing.aspx?site=app&v=2.0";
                oneSignalAppId = "YOUR_CUSTOMER_ONESIGNAL_APP_ID";
            }

            MainPage = new NavigationPage(new WebViewPage(url, appType));

            OneSignal.Current.StartInit(oneSignalAppId).EndInit();

            OneSignal.Current.ClearAndroidOneSignalNotifications();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
