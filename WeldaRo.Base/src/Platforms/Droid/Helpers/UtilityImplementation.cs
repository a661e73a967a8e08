/*
 * Implements IUtility on Android by opening both Waze and WhatsApp links through one ACTION_VIEW
 * intent on the current activity. It also offers ResizeImage, which the chrome client calls to
 * shrink a chosen or captured picture into a JPEG file.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using WeldaRo.Base.Interface;

namespace WeldaRo.Base.Platforms.Droid.Helpers
{
    public class UtilityImplementation : IUtility
    {
        public void OpenWaze(string url)
        {
            OpenLink(url);
        }

        public void OpenWhatsapp(string url)
        {
            OpenLink(url);
        }

        private static void OpenLink(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            // With no current activity the null-conditional skips StartActivity, so the link
            // silently does not open.
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.StartActivity(intent);
        }

        /// <summary>
        /// Scales the picture so that its longer side is at most maxSize and writes it to path as JPEG.
        /// </summary>
        /// <returns>Whether the picture was written</returns>
        public static bool ResizeImage(Activity activity, Android.Net.Uri source, string path, float maxSize)
        {
            // Any exception, such as an unreadable source or an unwritable path, yields false, and
            // the caller then keeps the original URI.
            try
            {
                using var input = activity.ContentResolver.OpenInputStream(source);
                using var picture = BitmapFactory.DecodeStream(input);
                // DecodeStream gives null when the content is not a decodable image.
                if (picture == null)
                    return false;

                // 4000x3000 with maxSize 1024 gives scale 1024/4000 = 0.256, so 1024x768; 800x600
                // gives Min(1, 1.28) = 1, so pictures are never enlarged.
                float scale = Math.Min(1, maxSize / Math.Max(picture.Width, picture.Height));
                using var resized = Bitmap.CreateScaledBitmap(picture, (int)(picture.Width * scale), (int)(picture.Height * scale), true);
                // File.Create overwrites any file already at path.
                using var output = File.Create(path);
                return resized.Compress(Bitmap.CompressFormat.Jpeg, 90, output);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
