/*
 * Each test builds a fresh HybridWebView on a NavigationPage inside a Window on the MainLooper
 * from PhoneServices. Send clears the script queue, runs one bridge message on that looper and
 * returns the scripts queued meanwhile. Console output is captured so tests can check what
 * Launcher, Map and MediaPicker print. Dispose restores the console and the fingerprint sensor.
 * Further tests drive the signature page's buttons, QRPage's frame handling and the control's
 * source and page-load events.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using OneSignalSDK.DotNet;
using Phone;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using SkiaSharp;
using WeldaRo.Base.Controls;
using WeldaRo.Base.Helpers;
using WeldaRo.Base.Interface;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Net.Maui.Controls;
using HybridWebView = WeldaRo.Base.Controls.HybridWebView;

// The phone stand-in, the console and the sensor are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeldaRo.Base.Tests
{
    /// <summary>
    /// Drives the control as its page does: bridge messages in through InvokeAction, the scripts that the
    /// page is asked to run out through RequestEvaluateJavaScript.
    /// </summary>
    public class BridgeTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own looper; all UI
        /// work goes through _phone.Run.
        /// </summary>
        private readonly MainLooper _phone = PhoneServices.Start();
        private readonly TextWriter _stdout = Console.Out;
        private readonly StringWriter _console = new StringWriter();
        /// <summary>
        /// Scripts are enqueued from the control's event while the test thread reads them, so a
        /// concurrent queue is used.
        /// </summary>
        private readonly ConcurrentQueue<string> _scripts = new ConcurrentQueue<string>();
        /// <summary>
        /// The sensor in place at start is kept so that tests replacing CrossFingerprint.Current do
        /// not affect later tests.
        /// </summary>
        private readonly IFingerprint _sensor = CrossFingerprint.Current;
        private NavigationPage _navigation;
        private HybridWebView _webView;

        public BridgeTests()
        {
            // The console is redirected before the control is built, so every print lands in
            // _console.
            Console.SetOut(_console);
            _phone.Run(() =>
            {
                _webView = new HybridWebView();
                _navigation = new NavigationPage(new ContentPage { Content = _webView });
                _ = new Window(_navigation);
                _webView.RequestEvaluateJavaScript += (sender, request) => _scripts.Enqueue(request.Script);
            });
        }

        public void Dispose()
        {
            Console.SetOut(_stdout);
            CrossFingerprint.Current = _sensor;
        }

        /// <summary>
        /// Clearing first makes the returned array hold only the scripts caused by this one
        /// message.
        /// </summary>
        private string[] Send(string message)
        {
            _scripts.Clear();
            _phone.Run(() => _webView.InvokeAction(message));
            return _scripts.ToArray();
        }

        [Fact]
        public void InvokeActionRunsTheNamedCallbackWithItsValues()
        {
            string[] received = null;
            _webView.RegisterCallback("echo", values => received = values);

            // An unregistered action name runs no callback and throws nothing.
            Send("{\"a\":\"unknown\",\"d\":[\"x\"]}");
            Assert.Null(received);

            Send("{\"a\":\"echo\",\"d\":[\"x\",\"y\"]}");
            Assert.Equal(new[] { "x", "y" }, received);

            // A d that is a single string rather than an array still arrives as a one-element
            // array: "single" becomes ["single"].
            Send("{\"a\":\"echo\",\"d\":\"single\"}");
            Assert.Equal(new[] { "single" }, received);
        }

        [Fact]
        public void SendEventSendsAUIMessage()
        {
            UIMessage sent = null;
            // WeakReferenceMessenger.Default is shared across the process, so the registration is
            // removed in finally to keep later tests from receiving messages.
            WeakReferenceMessenger.Default.Register<UIMessage>(this, (recipient, message) => sent = message);
            try
            {
                Send("{\"a\":\"sendEvent\",\"d\":[\"login\",\"done\"]}");
            }
            finally
            {
                WeakReferenceMessenger.Default.Unregister<UIMessage>(this);
            }

            // The first value in d becomes MessageType and the second becomes Value.
            Assert.Equal("login", sent.MessageType);
            Assert.Equal("done", sent.Value);
        }

        [Fact]
        public void OneSignalUserIdIsAnsweredAndTheUserLoggedIn()
        {
            // d[0] names the page's callback, which is called with the quoted push subscription
            // id, for example cb("id");.
            Assert.Equal(new[] { $"cb(\"{OneSignal.User.PushSubscription.Id}\");" }, Send("{\"a\":\"getOneSignalUserID\",\"d\":[\"cb\"]}"));

            Send("{\"a\":\"setOneSignalUserID\",\"d\":[\"user-7\"]}");
            Assert.Equal("user-7", OneSignal.User.ExternalId);
        }

        [Fact]
        public void OpenUrlOpensTheLinkOutsideTheApp()
        {
            Send("{\"a\":\"openUrl\",\"d\":[\"https://example.org/terms\"]}");

            Assert.Contains("Launcher: opened https://example.org/terms", _console.ToString());
        }

        [Fact]
        public void OpenMapShowsThePlaceWhateverThePhonesLanguage()
        {
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE the comma is the decimal separator, yet the expected output shows "1.5"
            // read as one and a half.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Send("{\"a\":\"openMap\",\"d\":[\"1.5\",\"103.8\"]}");
                Send("{\"a\":\"openMap\",\"d\":[\"north\",\"103.8\"]}");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // Only one line is expected, so the message with "north" as latitude shows no map.
            Assert.Equal("Map: showing 1.5, 103.8" + Environment.NewLine, _console.ToString());
        }

        [Fact]
        public void CookiesAreKeptAndAnsweredBackUntilAnEmptyValueRemovesThem()
        {
            Send("{\"a\":\"setCookies\",\"d\":[\"session=1\"]}");
            Assert.Equal(new[] { "cb(\"session=1\");" }, Send("{\"a\":\"getCookies\",\"d\":[\"cb\"]}"));

            Send("{\"a\":\"setCookies\",\"d\":[\"\"]}");
            // An empty value removes the cookie, after which the answer is an unquoted null.
            Assert.Equal(new[] { "cb(null);" }, Send("{\"a\":\"getCookies\",\"d\":[\"cb\"]}"));
        }

        [Fact]
        public void BioCheckAnswersTheSensorsAvailability()
        {
            Assert.Equal(new[] { "cb(\"NoSensor\");" }, Send("{\"a\":\"bioCheck\",\"d\":[\"cb\"]}"));
        }

        [Fact]
        public void BioAuthHandsTheCookieOnlyToAnAuthenticatedUser()
        {
            const string bioAuth = "{\"a\":\"bioAuth\",\"d\":[\"cb\"]}";
            // The checks run in this order: no stored cookie gives LoginNotFound, a cookie with no
            // sensor gives NoSensor, and only Succeeded hands the cookie on as the second
            // argument.
            Assert.Equal(new[] { "cb(\"LoginNotFound\", null);" }, Send(bioAuth));

            Send("{\"a\":\"setCookies\",\"d\":[\"session=1\"]}");
            Assert.Equal(new[] { "cb(\"NoSensor\", null);" }, Send(bioAuth));

            CrossFingerprint.Current = new Sensor(FingerprintAuthenticationResultStatus.Succeeded);
            Assert.Equal(new[] { "cb(\"Succeeded\", \"session=1\");" }, Send(bioAuth));

            CrossFingerprint.Current = new Sensor(FingerprintAuthenticationResultStatus.Failed);
            Assert.Equal(new[] { "cb(\"Failed\", null);" }, Send(bioAuth));
        }

        [Fact]
        public void CapturePhotoPicksAPhotoWhenThereIsNoCamera()
        {
            // Reading the picked file (FileResult.OpenReadAsync) works on a phone only: here the job
            // stops there, so the test follows it as far as the pick.
            var photo = typeof(BridgeTests).Assembly.Location;
            // PHOTO_FILE names the file the picker returns; any existing file serves, so the test
            // assembly itself is used, and the variable is cleared in finally.
            Environment.SetEnvironmentVariable("PHOTO_FILE", photo);
            try
            {
                Send("{\"a\":\"capturePhoto\",\"d\":[\"cb\"]}");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHOTO_FILE", null);
            }

            Assert.Contains($"MediaPicker: picked {photo}", _console.ToString());
        }

        [Fact]
        public void WazeAndWhatsappLinksGoToTheRegisteredUtility()
        {
            var utility = new Utility();
            // A null setting is passed because these two actions use only the utility.
            _webView.RegisterCallback(utility, null);

            Send("{\"a\":\"openWaze\",\"d\":[\"1.5,103.8\"]}");
            Send("{\"a\":\"openWhatsapp\",\"d\":[\"6512345678\"]}");

            Assert.Equal(new[] { "https://waze.com/ul?ll=1.5,103.8&navigate=yes", "whatsapp://send?phone=6512345678" }, utility.Opened);
        }

        [Fact]
        public void SignatureAnswersThePngAndClosesThePage()
        {
            var page = ShowSignaturePageWithAStroke();

            _scripts.Clear();
            _phone.Run(() => Press(page, "OK"));

            // Pressing OK pops the signature page, leaving the original ContentPage on top.
            Assert.IsType<ContentPage>(_navigation.CurrentPage);
            var script = Assert.Single(_scripts);
            Assert.StartsWith("cb(\"", script);
            // Slicing from 4 to ^3 strips cb(" (4 characters) and "); (3 characters), leaving the
            // base64 PNG.
            using var image = SKBitmap.Decode(Convert.FromBase64String(script[4..^3]));
            Assert.Equal((300, 300), (image.Width, image.Height));
            // At least one fully opaque pixel shows the stroke was drawn into the image.
            Assert.Contains(image.Pixels, pixel => pixel.Alpha == 255);
        }

        [Fact]
        public void SignatureWithNoStrokesAnswersNothingAndThePageStays()
        {
            var page = ShowSignaturePageWithAStroke();

            _scripts.Clear();
            _phone.Run(() => Press(page, "Clear"));
            // The warning waits for a tap that never comes.
            Assert.False(_phone.Run(() => Press(page, "OK"), 300));

            // With the pad cleared, OK sends no script and the signature page stays on top.
            Assert.Empty(_scripts);
            Assert.Same(page, _navigation.CurrentPage);
        }

        [Fact]
        public void QRPageHandsOnTheFirstCodeRead()
        {
            // This encodes a 120x120 QR code for TICKET-42.
            var code = new BarcodeWriterGeneric { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 120, Height = 120 } }.Encode("TICKET-42");
            // The matrix becomes row-major 8-bit grey, with dark modules 0 and light ones 255, at
            // index y * width + x.
            var grey = new byte[code.Width * code.Height];
            for (int y = 0; y < code.Height; y++)
                for (int x = 0; x < code.Width; x++)
                    grey[y * code.Width + x] = code[x, y] ? (byte)0 : (byte)255;
            var read = new ConcurrentQueue<string>();

            _phone.Run(() =>
            {
                var page = new QRPage();
                page.PageDisapearing += read.Enqueue;
                var camera = page.FindByName<CameraBarcodeReaderView>("BarcodeReader");
                camera.OnFrame(grey, code.Width, code.Height);
                // The same frame is fed twice; QRPage hands on only the first read.
                camera.OnFrame(grey, code.Width, code.Height);
            });

            Assert.Equal(new[] { "TICKET-42" }, read);
        }

        [Fact]
        public async Task SourceChangesAndPageLoadsReachThePlatformView()
        {
            var sources = new ConcurrentQueue<WebViewSource>();
            WebPageLoadEventArgs loaded = null;
            _webView.SourceChanged += (sender, e) => sources.Enqueue(e.Source);
            _webView.WebPageLoad += (sender, e) => loaded = e;
            var source = new UrlWebViewSource();

            _phone.Run(() =>
            {
                _webView.Source = source;
                _webView.Refresh();
            });
            // WebPageLoadAsync is called directly with a URL and finished = true, the way the
            // page-load client reports a page finishing.
            await _webView.WebPageLoadAsync("https://portal.example/", true);

            // Setting Source reports it once, and Refresh reports null followed by the same source
            // again.
            Assert.Equal(new WebViewSource[] { source, null, source }, sources);
            Assert.Equal(("https://portal.example/", true), (loaded.url, loaded.finished));
        }

        private SignaturePage ShowSignaturePageWithAStroke()
        {
            Send("{\"a\":\"signature\",\"d\":[\"cb\"]}");
            var page = Assert.IsType<SignaturePage>(_navigation.CurrentPage);
            // A three-point stroke is added straight to the pad's lines so the pad is not empty.
            page.FindByName<DrawingView>("SignaturePad").Lines.Add(new() { new PointF(10, 10), new PointF(60, 40), new PointF(110, 10) });
            return page;
        }

        private static void Press(Page page, string text)
        {
            // The button is found in the single HorizontalStackLayout under the pad's parent
            // layout; Single fails the test if the button text matches none or several.
            var button = ((Layout)page.FindByName<DrawingView>("SignaturePad").Parent).Children
                .OfType<HorizontalStackLayout>().Single().Children.OfType<Button>().Single(b => b.Text == text);
            ((IButton)button).Clicked();
        }

        /// <summary>
        /// Always reports the sensor as available and answers every authentication with the fixed
        /// status given.
        /// </summary>
        private class Sensor : IFingerprint
        {
            private readonly FingerprintAuthenticationResultStatus _status;

            public Sensor(FingerprintAuthenticationResultStatus status)
            {
                _status = status;
            }

            public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false)
            {
                return Task.FromResult(FingerprintAvailability.Available);
            }

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
            {
                return Task.FromResult(new FingerprintAuthenticationResult { Status = _status });
            }
        }

        /// <summary>
        /// Records each URL it is asked to open, in call order.
        /// </summary>
        private class Utility : IUtility
        {
            public ConcurrentQueue<string> Opened { get; } = new ConcurrentQueue<string>();

            public void OpenWaze(string url) => Opened.Enqueue(url);

            public void OpenWhatsapp(string url) => Opened.Enqueue(url);
        }
    }
}
