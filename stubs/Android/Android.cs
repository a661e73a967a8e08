// Plain stand-in for Android (Mono.Android): the members that an app's head calls, and a launcher that
// starts the app as Android does, by creating the activity marked MainLauncher and calling its OnCreate.
using System;
using System.Linq;
using System.Reflection;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    public class Activity
    {
        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }

    public static class Launcher
    {
        public static Activity Start(Assembly app)
        {
            var main = app.GetTypes().Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(main);
            // A first start has no saved state.
            activity.OnCreate(null);
            return activity;
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Android copies the app's resource ids into its libraries' designers here; no library here has any.
        public static void UpdateIdValues()
        {
        }
    }
}
