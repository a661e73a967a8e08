// Stand-in for the phone: its main thread, a built MauiApp, and MAUI Essentials' services set to the
// stand-ins beside this file.
using System;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace Phone
{
    public static class PhoneServices
    {
        public static MainLooper Start()
        {
            var looper = new MainLooper();
            DispatcherProvider.SetCurrent(looper);
            MauiApp.CreateBuilder().Build();
            SetDefault(typeof(SecureStorage), new PhoneSecureStorage());
            SetDefault(typeof(Launcher), new PhoneLauncher());
            SetDefault(typeof(Map), new PhoneMap());
            SetDefault(typeof(MediaPicker), new PhoneMediaPicker());
            return looper;
        }

        // Essentials keep their implementation behind an internal SetDefault.
        private static void SetDefault(Type essential, object implementation)
        {
            essential.GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { implementation });
        }
    }
}
