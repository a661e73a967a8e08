// Stand-in for the phone's media picker (MAUI Essentials' MediaPicker) on a phone with no camera:
// picking a photo hands back the file that PHOTO_FILE names, or nothing (cancelled) when it is unset.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace Phone
{
    public class PhoneMediaPicker : IMediaPicker
    {
        public bool IsCaptureSupported => false;

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            var path = Environment.GetEnvironmentVariable("PHOTO_FILE");
            Console.WriteLine($"MediaPicker: picked {(string.IsNullOrEmpty(path) ? "nothing" : path)}");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
        }

        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => throw new NotSupportedException();

        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => throw new NotSupportedException("No camera.");

        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();

        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => throw new NotSupportedException();

        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => throw new NotSupportedException("No camera.");
    }
}
