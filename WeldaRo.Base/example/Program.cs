// WeldaRo.Base's example: it does the host app's part on the phone stand-in and plays the page. Each
// line read is a bridge message as the page's script sends it; each script that the control asks the
// page to run is printed, and so is each UIMessage sent.
using System;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Phone;
using WeldaRo.Base.Helpers;
using WeldaRo.Base.Interface;

var phone = PhoneServices.Start();
WeldaRo.Base.Controls.HybridWebView webView = null;
phone.Run(() =>
{
    webView = new WeldaRo.Base.Controls.HybridWebView();
    _ = new Window(new NavigationPage(new ContentPage { Content = webView }));
    webView.RegisterCallback(new ExampleUtility(), new ExampleSetting());
    webView.RequestEvaluateJavaScript += (sender, request) => Console.WriteLine(request.Script);
    WeakReferenceMessenger.Default.Register<UIMessage>(webView, (recipient, message) => Console.WriteLine($"UIMessage: {message.MessageType} = {message.Value}"));
});

string line;
while ((line = Console.ReadLine()) != null)
{
    phone.Run(() => webView.InvokeAction(line));
}

class ExampleUtility : IUtility
{
    public void OpenWaze(string url) => Launcher.OpenAsync(url);

    public void OpenWhatsapp(string url) => Launcher.OpenAsync(url);
}

class ExampleSetting : ISetting
{
    public string OneSignalID => "example-onesignal-app-id";

    public string WebURL => "https://portal.example/";

    public string NotificationUrl => "https://portal.example/notifications";

    public float ImageMaxSize => 1024;
}
