/*
 * Builds the Android WebView for IHybridWebView with JavaScript and DOM storage on, a chrome
 * client for file choosing, a client that reports page loads, and the jsBridge object.
 * ConnectHandler subscribes to the control's source and script requests, hands it the WebView's
 * back navigation and loads the current source. DisconnectHandler undoes each of those steps
 * before the base disconnect. Page loads flow back through WebPageLoadAsync, and page messages
 * flow back through InvokeAction, both on the virtual view.
 */
using Android.Webkit;
using Java.Interop;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using WeldaRo.Base.Controls;

namespace WeldaRo.Base.Platforms.Droid.Renderers
{
    /// <summary>
    /// Puts HybridWebView on an Android WebView whose page talks to C# through a JavaScript interface.
    /// </summary>
    public class HybridWebViewHandler : ViewHandler<IHybridWebView, Android.Webkit.WebView>
    {
        /// <summary>
        /// The page sends its messages through this object: jsBridge.invokeAction(JSON.stringify({ a: action, d: [args] })).
        /// </summary>
        public const string JavaScriptInterfaceName = "jsBridge";

        /// <summary>
        /// Only ViewMapper's entries are mapped; Source reaches the WebView through the
        /// SourceChanged event rather than through the mapper.
        /// </summary>
        public static Microsoft.Maui.IPropertyMapper<IHybridWebView, HybridWebViewHandler> Mapper =
            new Microsoft.Maui.PropertyMapper<IHybridWebView, HybridWebViewHandler>(ViewMapper);

        public HybridWebViewHandler() : base(Mapper)
        {
        }

        protected override Android.Webkit.WebView CreatePlatformView()
        {
            var webView = new Android.Webkit.WebView(Context);
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.SetWebChromeClient(new CustomWebChromeClient(this));
            webView.SetWebViewClient(new PageLoadClient(this));
            // The page's script sees this object under the global name jsBridge; only its members
            // marked as JavaScript interface methods are callable from the page.
            webView.AddJavascriptInterface(new JavaScriptBridge(this), JavaScriptInterfaceName);
            return webView;
        }

        protected override void ConnectHandler(Android.Webkit.WebView platformView)
        {
            base.ConnectHandler(platformView);
            VirtualView.SourceChanged += OnSourceChanged;
            VirtualView.RequestEvaluateJavaScript += OnRequestEvaluateJavaScript;
            if (VirtualView is WeldaRo.Base.Controls.HybridWebView hybridWebView)
            {
                // The method groups bind to this particular platform view, which is why
                // DisconnectHandler clears them again.
                hybridWebView.CanGoBackDelegate = platformView.CanGoBack;
                hybridWebView.GoBackAction = platformView.GoBack;
            }
            // The source already set is loaded here, because the subscription above only hears
            // changes made after it.
            Load(VirtualView.Source);
        }

        protected override void DisconnectHandler(Android.Webkit.WebView platformView)
        {
            // Unsubscribing stops a disconnected handler from loading pages or running scripts for
            // this control.
            VirtualView.SourceChanged -= OnSourceChanged;
            VirtualView.RequestEvaluateJavaScript -= OnRequestEvaluateJavaScript;
            if (VirtualView is WeldaRo.Base.Controls.HybridWebView hybridWebView)
            {
                hybridWebView.CanGoBackDelegate = null;
                hybridWebView.GoBackAction = null;
            }
            base.DisconnectHandler(platformView);
        }

        private void OnSourceChanged(object sender, SourceChangedEventArgs e)
        {
            Load(e.Source);
        }

        private void Load(WebViewSource source)
        {
            // Any other source, including null, loads nothing; the tests see null followed by the
            // same source again on Refresh, so only the second event loads.
            if (source is UrlWebViewSource url)
                PlatformView.LoadUrl(url.Url);
            else if (source is HtmlWebViewSource html)
                PlatformView.LoadDataWithBaseURL(html.BaseUrl, html.Html, "text/html", "UTF-8", null);
        }

        // Requests come from any thread; the WebView runs scripts on its own.
        private void OnRequestEvaluateJavaScript(object sender, Microsoft.Maui.EvaluateJavaScriptAsyncRequest request)
        {
            // The action reads PlatformView again when it later runs, hence the second null check;
            // the null result callback discards the script's return value.
            PlatformView?.Post(() => PlatformView?.EvaluateJavascript(request.Script, null));
        }

        private class PageLoadClient : WebViewClient
        {
            private readonly HybridWebViewHandler _handler;

            public PageLoadClient(HybridWebViewHandler handler)
            {
                _handler = handler;
            }

            /// <summary>
            /// Both overrides discard the task from WebPageLoadAsync, so the client never waits for
            /// subscribers, and nothing is reported when no virtual view is attached.
            /// </summary>
            public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                _ = _handler.VirtualView?.WebPageLoadAsync(url, false);
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
                _ = _handler.VirtualView?.WebPageLoadAsync(url, true);
            }
        }

        /// <summary>
        /// Deriving from Java.Lang.Object lets the bridge be passed to AddJavascriptInterface.
        /// </summary>
        private class JavaScriptBridge : Java.Lang.Object
        {
            private readonly HybridWebViewHandler _handler;

            public JavaScriptBridge(HybridWebViewHandler handler)
            {
                _handler = handler;
            }

            /// <summary>
            /// Export names the Java method invokeAction, matching the script's
            /// jsBridge.invokeAction call; Android runs such calls on a WebView background thread,
            /// not the UI thread.
            /// </summary>
            [JavascriptInterface]
            [Export("invokeAction")]
            public void InvokeAction(string data)
            {
                _handler.VirtualView?.InvokeAction(data);
            }
        }
    }
}
