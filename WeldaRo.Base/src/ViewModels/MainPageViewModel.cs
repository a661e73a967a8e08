/*
 * Holds the WebViewSource that a view binds to, and tells bindings about changes through
 * INotifyPropertyChanged. Source is its only property, and the constructor sets nothing, so Source
 * starts as null.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WeldaRo.Base.Helpers;
using ZXing.Net.Maui;
using CommunityToolkit.Mvvm.Input;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Microsoft.Maui.Controls;

namespace WeldaRo.Base.ViewModels;

public class MainPageViewModel : INotifyPropertyChanged
{
    private WebViewSource source;

    public event PropertyChangedEventHandler PropertyChanged;

    public WebViewSource Source
    {
        get { return source; }
        set
        {
            // Assigning a value equal to the current one raises no PropertyChanged, so bound views
            // are only notified of real changes.
            if (!Equals(source, value))
            {
                source = value;
                OnPropertyChanged(nameof(Source));
            }
        }
    }

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public MainPageViewModel()
    {
        
    }
}
