// Plain stand-in for Xamarin.Forms' Android platform: Forms.Init gives Xamarin.Forms the platform
// services that it asks for, and LoadApplication stands for the renderer: it prints the page that the
// app shows, element by element down the tree, with each WebView's address.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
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
            Device.PlatformServices = new PlatformServices(Thread.CurrentThread);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class PlatformServices : IPlatformServices
        {
            private readonly Thread _mainThread;

            public PlatformServices(Thread mainThread)
            {
                _mainThread = mainThread;
            }

            public bool IsInvokeRequired => Thread.CurrentThread != _mainThread;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

            // There is no message loop here: what is meant for the main thread runs at once.
            public void BeginInvokeOnMainThread(Action action) => action();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using var md5 = MD5.Create();
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", string.Empty).ToLowerInvariant();
            }

            public Color GetNamedColor(string name) => Color.Default;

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
