// Stand-in for the phone's launcher (MAUI Essentials' Launcher): prints the link that it is asked to
// open and answers that it opened it.
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace Phone
{
    public class PhoneLauncher : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            Console.WriteLine($"Launcher: opened {uri.OriginalString}");
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            Console.WriteLine($"Launcher: opened {request.File.FullPath}");
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }
}
