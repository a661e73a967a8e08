using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using WeldaRo.Base.Interface;


namespace WeldaRo.Base.Controls;

public interface IHybridWebView : IView
{
    void Refresh();
    event EventHandler<SourceChangedEventArgs> SourceChanged;
    WebViewSource Source { get; set; }
    event EventHandler<EvaluateJavaScriptAsyncRequest> RequestEvaluateJavaScript;

    /// <summary>
    /// Callback method upon page loaded
    /// </summary>
    event EventHandler<WebPageLoadEventArgs> WebPageLoad;

    Task EvaluateJavaScriptAsync(EvaluateJavaScriptAsyncRequest request);

    /// <summary>
    ///  To inform about url load event
    /// </summary>
    /// <param name="url">Page url</param>
    /// <param name="finished">bool statement for page finished or not</param>
    /// <returns></returns>
    Task WebPageLoadAsync(string url, bool finished);

    /// <summary>
    /// Get setting of web urls and OneSignal ID
    /// </summary>
    ISetting Setting { get; }

    /// <summary>
    /// Removes all callbacks.
    /// </summary>
    void Cleanup();

    /// <summary>
    /// Invokes a specific C# method based on data sent from JavaScript
    /// </summary>
    /// <param name="data">Data from JavaScript</param>
    void InvokeAction(string data);
}
