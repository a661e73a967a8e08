// Stand-in for OneSignalSDK.DotNet, the push service: this device's push subscription gets one id a
// run, and Login keeps the user's id.
using System;

namespace OneSignalSDK.DotNet
{
    public static class OneSignal
    {
        public static OneSignalUser User { get; } = new OneSignalUser();

        public static void Login(string externalId)
        {
            User.ExternalId = externalId;
            Console.WriteLine($"OneSignal: logged in as {externalId}");
        }
    }

    public class OneSignalUser
    {
        public PushSubscription PushSubscription { get; } = new PushSubscription();

        public string ExternalId { get; internal set; }
    }

    public class PushSubscription
    {
        public string Id { get; } = Guid.NewGuid().ToString();
    }
}
