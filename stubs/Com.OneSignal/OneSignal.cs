// Stand-in for Com.OneSignal, the Xamarin push SDK: it keeps and prints the app id that the device
// registered with, and prints when it clears the notifications.
using System;

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public string AppId { get; private set; }

        public Builder StartInit(string appId)
        {
            return new Builder(this, appId);
        }

        public void ClearAndroidOneSignalNotifications()
        {
            Console.WriteLine("OneSignal: notifications cleared");
        }

        public class Builder
        {
            private readonly OneSignal _oneSignal;
            private readonly string _appId;

            internal Builder(OneSignal oneSignal, string appId)
            {
                _oneSignal = oneSignal;
                _appId = appId;
            }

            public void EndInit()
            {
                _oneSignal.AppId = _appId;
                Console.WriteLine($"OneSignal: registered with {_appId}");
            }
        }
    }
}
