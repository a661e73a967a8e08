// Stand-in for CommunityToolkit.Maui's Toast: there is no screen here, so a toast shows as a line
// on the console.
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Long
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast
    {
        private string _text;

        public static Toast Make(string text, ToastDuration duration)
        {
            return new Toast { _text = text };
        }

        public Task Show()
        {
            Console.WriteLine($"Toast: {_text}");
            return Task.CompletedTask;
        }
    }
}
