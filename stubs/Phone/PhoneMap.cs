// Stand-in for the phone's maps app (MAUI Essentials' Map): prints the place that it is asked to show.
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;

namespace Phone
{
    public class PhoneMap : IMap
    {
        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            Console.WriteLine(FormattableString.Invariant($"Map: showing {latitude}, {longitude}"));
            return Task.CompletedTask;
        }

        public Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            Console.WriteLine($"Map: showing {placemark}");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always answers true once the place is printed, whereas MAUI's Map reports whether a maps
        /// app could be opened.
        /// </summary>
        public async Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            await OpenAsync(latitude, longitude, options);
            return true;
        }

        public async Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            await OpenAsync(placemark, options);
            return true;
        }
    }
}
