// Plain stand-in for Xamarin.Forms' Android platform: Forms.Init gives Xamarin.Forms the platform
// services that it asks for, and LoadApplication stands for the renderer: it prints the page that the
// app shows, element by element down the tree, with each WebView's address.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(global::Android.App.Activity activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // Xamarin.Forms asks these for the app's start; what needs a screen or a phone is not supported here.
        private class PlatformServices : IPlatformServices
        {
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

            public bool IsInvokeRequired => throw new NotSupportedException();

            /// <summary>
            /// Xamarin.Forms' Android services answer "Android" here; this throws instead, so any
            /// read of Device.RuntimePlatform stops the start.
            /// </summary>
            public string RuntimePlatform => throw new NotSupportedException();

            public void BeginInvokeOnMainThread(Action action) => throw new NotSupportedException();

            public string GetHash(string input) => throw new NotSupportedException();

            public string GetMD5Hash(string input) => throw new NotSupportedException();

            public Color GetNamedColor(string name) => throw new NotSupportedException();

            public Ticker CreateTicker() => throw new NotSupportedException("No animations without a screen.");

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException("No fonts without a screen.");

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException("No layout without a screen.");

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => throw new NotSupportedException();

            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

            public void QuitApplication() => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            // Xamarin.Forms makes the application current and renders its page; this only prints
            // the element tree, and nothing is laid out.
            Print(application.MainPage, 0);
        }

        private static void Print(Element element, int depth)
        {
            var line = new string(' ', depth * 2) + element.GetType().Name;
            if (element is WebView webView && webView.Source is UrlWebViewSource source)
                line += " " + source.Url;
            Console.WriteLine(line);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Print(child, depth + 1);
        }
    }
}
