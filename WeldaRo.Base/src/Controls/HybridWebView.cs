/*
 * A MAUI view that hosts web content and lets page script reach native features. JSON messages
 * passed to InvokeAction name a callback, which is looked up in a shared dictionary and run on the
 * main thread with string arguments. Callbacks reply through EvaluateJavaScriptAsync, which builds
 * a call from a JavaScript function name and JSON-serialized arguments and raises
 * RequestEvaluateJavaScript for a subscriber to run in the page. The constructor registers the
 * built-in callbacks, and RegisterCallback(IUtility, ISetting) adds two more and stores the
 * settings; registering any name a second time throws. Source changes and page-load notices reach
 * subscribers through events.
 */
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics.Platform;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using OneSignalSDK.DotNet;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using WeldaRo.Base.Helpers;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Media;
using WeldaRo.Base.ViewModels;
using WeldaRo.Base.Interface;
using Newtonsoft.Json;

namespace WeldaRo.Base.Controls
{
    /// <summary>
    /// Carries the new source to SourceChanged subscribers; it is null while Refresh clears the
    /// source, and whenever the new value is not a WebViewSource.
    /// </summary>
    public class SourceChangedEventArgs : EventArgs
    {
        public SourceChangedEventArgs(WebViewSource source)
        {
            Source = source;
        }

        public WebViewSource Source { get; private set; }
    }

    /// <summary>
    /// The lower-case properties can be set only inside this assembly; WebPageLoadAsync fills both.
    /// </summary>
    public class WebPageLoadEventArgs : EventArgs
    {
        public string url { get; internal set; }

        public bool finished { get; internal set; }
    }

    public class HybridWebView : View, IHybridWebView
    {
        /// <summary>
        /// Starts at about:blank, and OnSourceChanged runs after each change of value.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source),
            typeof(WebViewSource),
            typeof(HybridWebView),
            new UrlWebViewSource { Url = "about:blank" },
            BindingMode.OneWay,
            propertyChanged: OnSourceChanged);

        /// <summary>
        /// Maps the action name in each page message to its handler, using the default
        /// case-sensitive comparer; registering, removing, lookup and clearing all share this one
        /// instance.
        /// </summary>
        private readonly Dictionary<string, Action<string[]>> registeredActions;
        /// <summary>
        /// Stays null until RegisterCallback(IUtility, ISetting) runs, so Setting returns null
        /// before then.
        /// </summary>
        private ISetting _setting;

        /// <summary>
        /// While this is unassigned, CanGoBack reports false, and while GoBackAction is unassigned,
        /// GoBack does nothing.
        /// </summary>
        public Func<bool>? CanGoBackDelegate { get; set; }
        public Action? GoBackAction { get; set; }

        public bool CanGoBack()
        {
            return CanGoBackDelegate?.Invoke() ?? false;
        }

        public void GoBack()
        {
            GoBackAction?.Invoke();
        }


        public HybridWebView()
        {
            registeredActions = new Dictionary<string, Action<string[]>>();
            // Each view gets its own MainPageViewModel, and setting BindingContext explicitly
            // stops it inheriting the parent's context.
            BindingContext = new MainPageViewModel();
            // The built-in names are taken from construction onward, so a later RegisterCallback
            // with one of them throws unless RemoveCallback runs first.
            InitCallBack();
        }

        private void InitCallBack()
        {
            // [Javascript] OpenUrlExtension.openUrl('url');
            RegisterCallback("openUrl", async t => 
            {
                try
                {
                    // An empty argument array or an invalid or relative URL throws here, and the
                    // empty catch swallows it, so the page gets no reply.
                    string url = t[0];
                    // Open URL in external browser
                    var uri = new Uri(url);
                    bool success = await Launcher.TryOpenAsync(uri);

                    if (!success)
                    {
                        // Reached only when TryOpenAsync reports false; an exception from this
                        // second attempt is swallowed as well.
                        await Launcher.OpenAsync(uri);
                    }
                }// Ignore error if URL or encoding not valid
                catch { }
            });

            // [Javascript] EventExtension.sendEvent('eventName','eventValue');
            RegisterCallback("sendEvent", t =>
            {
                // UIMessage recipients on WeakReferenceMessenger.Default get the first argument as
                // MessageType and the second as the value.
                Dispatcher.Dispatch(() =>
                {      
                    // Send event message with custom MessageId (eventName)
                    WeakReferenceMessenger.Default.Send(new UIMessage(t[0], t[1]));
                });
            });

            // [Javascript] OneSignalExtension.getOneSignalUserID();
            RegisterCallback("getOneSignalUserID", t => {
                // With no OneSignal user, the page callback is never called.
                if (OneSignal.User != null)
                {
                    Dispatcher.Dispatch(async () => {
                        // The first argument names the page function; a subscription id "abc"
                        // becomes cb("abc");, and a null id becomes cb(null);.
                        await EvaluateJavaScriptAsync(t[0], OneSignal.User.PushSubscription.Id);
                    });
                }
            });

            RegisterCallback("setOneSignalUserID", t => {
                if (OneSignal.User != null)
                {
                    try
                    {
                        // A failed login is swallowed and nothing is reported back to the page.
                        OneSignal.Login(t[0]);
                    }
                    catch { }
                }
            });

            // [Javascript] LocationExtension.getUserLocation(res => {console.log(res);});
            RegisterCallback("getUserLocation", t =>
            {
                Dispatcher.Dispatch(async () =>
                {
                    // These zeros are sent whenever permission is denied, no location is found or
                    // an exception occurs.
                    double latitude = 0;
                    double longitude = 0;

                    try
                    {
                        if(await Utils.CheckAndRequestPermissionAsync(new Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse()))
                        {
                            Location location = await Utils.GetCurrentPosition();

                            if (location != null)
                            {
                                latitude = location.Latitude;
                                longitude = location.Longitude;
                            }
                        }
                        else
                        {
                            var toast = CommunityToolkit.Maui.Alerts.Toast.Make(
                                "Please grant the location permissions.",
                                CommunityToolkit.Maui.Core.ToastDuration.Long);

                            await toast.Show();
                        }     
                    }// Ignore error since we will use default location if null
                    catch { }
                    // Always runs after the try. A double[] is not an object[], so it travels as
                    // one argument: location 44.43, 26.1 gives cb([44.43,26.1]);, and a denial
                    // gives cb([0.0,0.0]);.
                    await EvaluateJavaScriptAsync(t[0], new double[] { latitude, longitude });
                });
            });

            // [Javascript] LocationExtension.openMap(1, 2);
            RegisterCallback("openMap", async t =>
            {
                // The page sends dot-decimal coordinates whatever the phone's language; others open no map
                if (!double.TryParse(t[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                    || !double.TryParse(t[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
                    return;
                // Example: ["44.43", "26.1"] opens the map there, but "44,43" fails the invariant
                // parse because NumberStyles.Float allows no group separator.
                await Microsoft.Maui.ApplicationModel.Map.OpenAsync(lat, lng, new MapLaunchOptions());
            });

            // [Javascript] LocalStorageExtension.setCookies("123");
            RegisterCallback("setCookies", t => {
                Dispatcher.Dispatch(async () => {
                    // Store data to secure storage
                    if (t.Length != 0 && !String.IsNullOrEmpty(t[0]))
                    {
                        // Missing arguments or an empty first argument delete the "LgCk" entry
                        // instead, so sending an empty value clears what bioAuth later reads.
                        await SecureStorage.SetAsync("LgCk", t[0]);
                    } else {
                        SecureStorage.Remove("LgCk");
                    }
                });
            });


            // [Javascript] LocalStorageExtension.getCookies((value) => {});
            RegisterCallback("getCookies", t => {
                Dispatcher.Dispatch(async () => {
                    string nameCallback = t[0];
                    // Try to get stored data
                    var encryptedData = await SecureStorage.GetAsync("LgCk");
                    // When no "LgCk" value exists, GetAsync yields null and the page receives
                    // cb(null);.
                    await EvaluateJavaScriptAsync(nameCallback, encryptedData);
                });
            });

            // [Javascript] SignatureExtension.signature((data) => {});
            RegisterCallback("signature", async t => {
                var page = new SignaturePage();
                // The handler is attached before the push; it pops the page first and replies only
                // with a non-empty result, so a null or empty result leaves the page callback
                // uncalled.
                page.PageDisapearing += async (string result) => {
                    await Navigation.PopAsync();
                    if (!string.IsNullOrEmpty(result))
                    {
                        await EvaluateJavaScriptAsync(t[0], result);
                    }
                };

                await Navigation.PushAsync(page);
            });

            // [Javascript] QRExtension.getQRCode ((data) => {});
            RegisterCallback("getQRCode", async t => {

                // Camera permission is checked and, if needed, requested before the scanner page
                // opens; a denial shows a toast and sends no reply.
                if (await Utils.CheckAndRequestPermissionAsync(new Microsoft.Maui.ApplicationModel.Permissions.Camera()))
                {
                    var page = new QRPage();
                    page.PageDisapearing += async (string result) => {
                        await Navigation.PopAsync();
                        if (!string.IsNullOrEmpty(result))
                        {
                            await EvaluateJavaScriptAsync(t[0], result);
                        }
                    };

                    await Navigation.PushAsync(page);
                }
                else
                {
                    var toast = CommunityToolkit.Maui.Alerts.Toast.Make(
                        "Please grant the camera permissions.",
                        CommunityToolkit.Maui.Core.ToastDuration.Long);

                    await toast.Show();
                }
            });

            // [Javascript] BiometricExtension.biometricCheck ((data) => {});
            RegisterCallback("bioCheck", t => {
                Dispatcher.Dispatch(async () => {
                    string nameCallback = t[0];
                    var available = await CrossFingerprint.Current.GetAvailabilityAsync(false);

                    // The reply is the availability enum's name, for example cb("Available");.
                    await EvaluateJavaScriptAsync(nameCallback, available.ToString());
                });
            });

            // [Javascript] BiometricExtension.biometricAuth ((data) => {});
            RegisterCallback("bioAuth", t => {
                Dispatcher.Dispatch(async () => {
                    string nameCallback = t[0];
                    string message = string.Empty;
                    // Three outcomes: with no stored value the page gets ("LoginNotFound", null);
                    // if biometrics are unavailable it gets the availability name and null;
                    // otherwise it gets the authentication status name, plus the stored value only
                    // when authentication succeeded.
                    string loginCookies = await SecureStorage.GetAsync("LgCk");

                    if (loginCookies != null)
                    {
                        var result = await CrossFingerprint.Current.GetAvailabilityAsync(false);
                        if (result == FingerprintAvailability.Available)
                        {
                            // The optional second and third arguments override the prompt title
                            // and reason.
                            var title = t.Length > 1 ? t[1] : "Login using biometrics";
                            var reason = t.Length > 2 ? t[2] : "Confirm login with your biometrics";

                            var config = new AuthenticationRequestConfiguration(title, reason);
                            var authResult = await CrossFingerprint.Current.AuthenticateAsync(config);
                            if (!authResult.Authenticated)
                            {
                                loginCookies = null;
                            }

                            message = authResult.Status.ToString();
                        }
                        else
                        {
                            loginCookies = null;
                            message = result.ToString();
                        }
                    }
                    else
                    {
                        message = "LoginNotFound";
                    }

                    // A null loginCookies still takes a place in the array and serializes as null,
                    // giving cb("LoginNotFound", null);.
                    await EvaluateJavaScriptAsync(nameCallback, message, loginCookies);
                });
            });

            //[Javascript] CameraExtension.capturePhoto((data) => {});
            RegisterCallback("capturePhoto", t => {
                Dispatcher.Dispatch(async () => {
                    FileResult fileResult;
                    // Devices that cannot capture fall back to picking an existing photo; a null
                    // result sends nothing.
                    if(MediaPicker.Default.IsCaptureSupported) {
                        fileResult = await MediaPicker.Default.CapturePhotoAsync();
                    }
                    else
                    {
                        fileResult = await MediaPicker.Default.PickPhotoAsync();
                    }

                    if (fileResult != null)
                    {
                        using (var sourceStream = await fileResult.OpenReadAsync())
                        {
                            // The whole image is buffered and sent as one base64 argument, a third
                            // larger: 3,000,000 bytes become 4,000,000 characters.
                            byte[] bytes = new byte[sourceStream.Length];
                            await sourceStream.ReadExactlyAsync(bytes.AsMemory(0, (int)sourceStream.Length));

                            string base64String = Convert.ToBase64String(bytes);

                            await EvaluateJavaScriptAsync(t[0], base64String);
                        }
                    }
                });
            });
            
        }

        /// <summary>
        /// Registers user-defined callback method name to call c# function
        /// </summary>
        /// <param name="name">Callback method name</param>
        /// <param name="action">C# function delegate</param>
        public void RegisterCallback(string name, Action<string[]> action)
        {
            // Dictionary.Add throws on a duplicate name and on a null name.
            registeredActions.Add(name, action);
        }

        /// <summary>
        /// Some methods will be directly from Maui project
        /// </summary>
        /// <param name="utilityImpl">Implementation Utility</param>
        public void RegisterCallback(IUtility utilityImpl, ISetting setting)
        {
            _setting = setting;

            RegisterCallback("openWaze", t => {
                utilityImpl.OpenWaze($"https://waze.com/ul?ll={t[0]}&navigate=yes");
            });

            RegisterCallback("openWhatsapp", t => {
                utilityImpl.OpenWhatsapp($"whatsapp://send?phone={t[0]}");
            });
        }

        /// <summary>
        /// Gets the properties/messages
        /// </summary>
        public ISetting Setting
        {
            get {
                return _setting;
            }
        }

        /// <summary>
        /// Removes user-defined method name
        /// </summary>
        /// <param name="name">Callback method name</param>
        /// <returns>Bool result</returns>
        public bool RemoveCallback(string name)
        {
            // Returns false when the name was not registered.
            return registeredActions.Remove(name);
        }

        /// <summary>
        /// Newtonsoft honours these DataMember names, so a page message looks like
        /// {"a":"openMap","d":["44.43","26.1"]}.
        /// </summary>
        [DataContract]
        private class Message
        {
            [DataMember(Name = "a")]
            public string? Action { get; set; }

            [DataMember(Name = "d")]
            public object? Data { get; set; }

            [DataMember(Name = "c")]
            public string? Callback { get; set; }
        }

        public async Task WebPageLoadAsync(string url, bool finished)
        {
            // WebPageLoad is raised on a thread-pool thread, so handlers that touch UI must
            // marshal back themselves.
            await Task.Run(() =>
            {
                WebPageLoad?.Invoke(this, new WebPageLoadEventArgs { url = url, finished = finished });
            });
        }

        /// <summary>
        /// Event raised when the source changes
        /// </summary>
        public event EventHandler<SourceChangedEventArgs>? SourceChanged;

        /// <summary>
        /// Event from C# evaluation request
        /// </summary>
        public event EventHandler<EvaluateJavaScriptAsyncRequest>? RequestEvaluateJavaScript;

        /// <summary>
        /// Event from Javascript page load
        /// </summary>
        public event EventHandler<WebPageLoadEventArgs>? WebPageLoad;

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // Setting the same value again raises no property change, so clearing the source first
            // forces two changes, and SourceChanged fires with null and then with the restored
            // source.
            if (Source == null)
                return;

            var source = Source;
            Source = null;
            Source = source;
        }

        public async Task EvaluateJavaScriptAsync(EvaluateJavaScriptAsyncRequest request)
        {
            // RequestEvaluateJavaScript is raised on a thread-pool thread; with no subscriber
            // nothing runs, and the task completes once subscribers return.
            await Task.Run(() =>
            {
                RequestEvaluateJavaScript?.Invoke(this, request);
            });
        }

        public async Task EvaluateJavaScriptAsync(string funcName, params object[] parameters)
        {
            // funcName is inserted verbatim and each argument as JSON: ("cb", "a\"b", 2) gives
            // cb("a\"b", 2);, and no arguments give cb();.
            StringBuilder args = new StringBuilder();
            args.Append(funcName);
            args.Append('(');
            for (int index = 0; index < parameters.Length; index++)
            {
                args.Append(JsonConvert.SerializeObject(parameters[index]));
                if (index < (parameters.Length - 1))
                {
                    args.Append(", ");
                }
            }
            args.Append(");");
            await EvaluateJavaScriptAsync(new EvaluateJavaScriptAsyncRequest(args.ToString()));
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        public WebViewSource Source
        {
            get { return (WebViewSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Handles the source changes.
        /// </summary>
        /// <param name="bindable">Bindable.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var webView = bindable as HybridWebView;
            // Dispatching makes SourceChanged run on the view's dispatcher, even when Source is
            // set from another thread.
            bindable.Dispatcher.Dispatch(() =>
            {
                webView.SourceChanged?.Invoke(webView, new SourceChangedEventArgs(newValue as WebViewSource));
            });
        }

        /// <summary>
        /// Removes all registered callbacks.
        /// </summary>
        public void RemoveAllCallbacks()
        {
            // After clearing, the built-in callbacks are gone too, and InvokeAction ignores every
            // message until callbacks are registered again.
            registeredActions.Clear();
        }

        /// <summary>
        /// Removes all registered callbacks.
        /// </summary>
        public void Cleanup()
        {
            // Has the same effect as RemoveAllCallbacks.
            registeredActions.Clear();
        }

        internal bool TryGetAction(string name, out Action<string[]> action)
        {
            return registeredActions.TryGetValue(name, out action);
        }

        /// <summary>
        /// Invokes callback method based on Javascript request data
        /// </summary>
        /// <param name="data">Data.</param>
        public void InvokeAction(string data)
        {
            // Malformed JSON throws to the caller, while a null message, a missing "a" or an
            // unregistered action simply returns.
            var message = JsonConvert.DeserializeObject<Message>(data);
            if (message?.Action == null)
                return;

            if (TryGetAction(message.Action, out var action))
            {
                var inputParams = new List<string>();

                // Without "d", the handler receives an empty array.
                if (message.Data != null)
                {
                    try
                    {
                        // An array in "d" arrives as JSON text and splits into elements, so
                        // ["44.43","26.1"] gives two arguments; a JSON array written inside a
                        // string is parsed the same way.
                        inputParams.AddRange(JsonConvert.DeserializeObject<string[]>(message.Data.ToString()));
                    }
                    catch
                    {
                        // Data that is not a string array, such as "abc" or 5, becomes one
                        // argument holding its text.
                        inputParams.Add(message.Data.ToString());
                    }
                }

                // The handler runs at once on the main thread; otherwise it is queued there, and
                // InvokeAction returns before it runs.
                if (MainThread.IsMainThread)
                    action.Invoke(inputParams.ToArray());
                else
                    MainThread.BeginInvokeOnMainThread(() => action.Invoke(inputParams.ToArray()));
            }
        }
    }
}
