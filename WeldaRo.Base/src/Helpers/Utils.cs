/*
 * Static helpers for getting the device location, generating random keys, extracting digits and
 * checking runtime permissions. They share no state apart from the fixed alphabet that RandomKey
 * draws from.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace WeldaRo.Base.Helpers
{
    public class Utils
    {

        private static readonly string randomChars = "abcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Prefers the last known location and asks for a fresh fix only when none is cached; any
        /// exception yields null.
        /// </summary>
        public static async Task<Location> GetCurrentPosition()
        {
            Location position = null;

            try
            {
                // Medium accuracy with a 10-second timeout, used only for the fresh fix.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

                position = await Geolocation.GetLastKnownLocationAsync();

                if (position != null)
                    return position;

                position = await Geolocation.GetLocationAsync(request);
            }
            catch { }

            return position;
        }

        /// <summary>
        /// Each character is drawn uniformly from the 36-symbol alphabet; size 0 gives an empty
        /// string, and a negative size throws when the array is allocated.
        /// </summary>
        public static string RandomKey(int size = 12)
        {
            char[] chars = new char[size];

            for (int i = 0; i < size; i++)
            {
                chars[i] = randomChars[RandomNumberGenerator.GetInt32(randomChars.Length)];
            }
            return new string(chars);
        }

        /// <summary>
        /// Joins every digit run: "a1b23-4" gives "1234", and input with no digits gives "". \d
        /// also matches non-ASCII decimal digits.
        /// </summary>
        public static string ExtractNumber(string input)
        {
            if (!string.IsNullOrWhiteSpace(input))
            {
                return string.Join(string.Empty,
               Regex.Matches(input, @"\d+").OfType<Match>().Select(m => m.Value));
            }

            // Null, empty or whitespace input is returned unchanged.
            return input;
        }

        /// <summary>
        /// Checks and requests a permission asynchronously.
        /// </summary>
        /// <typeparam name="T">Permission type</typeparam>
        /// <returns>true if permission granted, false otherwise</returns>
        public static async Task<bool> CheckAndRequestPermissionAsync<T>(T permission)
            where T : Microsoft.Maui.ApplicationModel.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();

            // The request is made only when the status is not yet Granted, and every other final
            // status, Limited included, returns false.
            if (status != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
                status = await permission.RequestAsync();

            return status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;
        }
    }
}
