using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.IO;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Platform;
using System;
using Android.OS;
using Android.Net;
using Android.Provider;
using WeldaRo.Base.Platforms.Droid.Helpers;
using Android.Webkit;
using Microsoft.Extensions.Logging;
using Android.Widget;
using WeldaRo.Base.Controls;
using WeldaRo.Base.Helpers;
using Java.Lang;
using Microsoft.Maui.Handlers;

namespace WeldaRo.Base.Platforms.Droid.Renderers
{
    internal class CustomWebChromeClient : WebChromeClient
    {
        private static IValueCallback _filePathCallback;
        private static Android.Net.Uri _cameraPhotoUri;
        private const int FileChooserRequestCode = 1001;
        private HybridWebViewHandler _handler;

        public CustomWebChromeClient(HybridWebViewHandler handler)
        {
            _handler = handler;
        }

        public override bool OnShowFileChooser(
            Android.Webkit.WebView webView,
            IValueCallback filePathCallback,
            FileChooserParams fileChooserParams)
        {
            var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            // Close any previous file chooser
            _filePathCallback?.OnReceiveValue(null);
            _filePathCallback = filePathCallback;

            // Launch permission and chooser logic
            CheckPermissionsAndLaunchAsync(currentActivity);
            return true;
        }

        /// <summary>
        /// Checks for permissions and launches chooser
        /// </summary>
        private async System.Threading.Tasks.Task CheckPermissionsAndLaunchAsync(Android.App.Activity activity)
        {
            // Check camera and storage/media permissions
            var permissionsGranted = await EnsureCameraAndStoragePermissions();   
            
            // If not all permissions are granted, show a toast and cancel the callback
            if (!permissionsGranted)
            {
                var toast = CommunityToolkit.Maui.Alerts.Toast.Make(
                    "Please grant the camera and storage permissions.",
                    CommunityToolkit.Maui.Core.ToastDuration.Long);

                await toast.Show();
                _filePathCallback?.OnReceiveValue(null);
                _filePathCallback = null;
                return;
            }

            // All permissions granted, launch chooser
            LaunchChooser(activity);
        }

        /// <summary>
        /// Requests camera and storage/media permissions.
        /// </summary>
        /// <returns>True if both are granted; otherwise False.</returns>
        private async System.Threading.Tasks.Task<bool> EnsureCameraAndStoragePermissions()
        {
            // Check and request camera permission
            var cameraStatus = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();

            // Check and request media/storage permission
            Microsoft.Maui.ApplicationModel.PermissionStatus storageStatus;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                // Android 13 and above
                storageStatus = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Media>();
            }
            else
            {
                // Android 12 and below
                storageStatus = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.StorageRead>();
            }

            // If both are granted
            return cameraStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted
                && storageStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;
        }

        /// <summary>
        /// Launch the file chooser and process the result
        /// </summary>
        private void LaunchChooser(Android.App.Activity activity)
        {
            // Camera capture intent
            var captureIntent = new Intent(MediaStore.ActionImageCapture);
            // camera file input 
            var photoFile = CreateImageFile();
            // camera file input path
            _cameraPhotoUri = FileProvider.GetUriForFile(
                activity,
                activity.PackageName + ".fileprovider",
                photoFile);
            // Use File target for higher resolution image
            captureIntent.PutExtra(MediaStore.ExtraOutput, _cameraPhotoUri);
            captureIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

            // File picker intent
            var filePickerIntent = new Intent(Intent.ActionGetContent);
            filePickerIntent.SetType("*/*");
            filePickerIntent.AddCategory(Intent.CategoryOpenable);

            // Create chooser with initial camera intent
            var chooserIntent = Intent.CreateChooser(filePickerIntent, "Choose file or capture photo");
            chooserIntent.PutExtra(Intent.ExtraInitialIntents, new IParcelable[] { captureIntent });

            try
            {
                // Register activity callback for result handling
                activity.StartActivityForResult(chooserIntent, FileChooserRequestCode);

                // Handle result through a static callback
                MauiApplication.ActivityResultCallback = (requestCode, resultCode, data) =>
                {
                    if (requestCode == FileChooserRequestCode)
                    {
                        Android.Net.Uri[] results = null;

                        // Check if the result was a success (except for RESULT_CANCELED)
                        if (resultCode == Result.Ok)
                        {
                            if (data == null || data.Data == null)
                            {
                                // If data is null and resultCode is ok, it means camera
                                results = [_cameraPhotoUri];
                            }
                            else
                            {
                                results = [data.Data];
                            }
                        }

                        // The camera's file is kept only when the camera took the photo
                        if (results == null || !results[0].Equals(_cameraPhotoUri))
                        {
                            photoFile.Delete();
                        }

                        // Apply image resizing if a maximum size is specified
                        if (results != null && _handler.VirtualView.Setting.ImageMaxSize > 0)
                        {
                            var folder = activity.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);

                            for (int i = 0; i < results.Length; i++)
                            {
                                // Check if the URI has a "file" scheme
                                string path = results[i].Path;
                                if (results[i].Scheme != "file")
                                {
                                    // Get file extension from URI
                                    string fileExt = MimeTypeMap.GetFileExtensionFromUrl(results[i].Path);

                                    if (string.IsNullOrEmpty(fileExt))
                                    {
                                        // If the file extension is not found, try to get it from the ContentResolver
                                        fileExt = MimeTypeMap.Singleton.GetExtensionFromMimeType(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.ContentResolver.GetType(results[i])); // Mendapatkan MIME type
                                    }

                                    // Generate a temporary path value in a new file (with the correct extension)
                                    path = folder?.ToString() + System.IO.Path.DirectorySeparatorChar + "IMG_" + System.DateTime.Now.Ticks.ToString() + @"." + fileExt;
                                }

                                // Save the result to the GetExternalFilesDir(Environment.DirectoryPictures) directory.
                                if (UtilityImplementation.ResizeImage(activity, results[i], path, _handler.VirtualView.Setting.ImageMaxSize))
                                {
                                    // Update the uri with the latest "file" scheme
                                    results[i] = Android.Net.Uri.FromFile(new Java.IO.File(path));
                                }
                            }

                        }

                        // send photo back to webview
                        _filePathCallback?.OnReceiveValue(results);
                        _filePathCallback = null;
                        return true;
                    }

                    return false;
                };
            }
            catch
            {
                _filePathCallback?.OnReceiveValue(null);
                _filePathCallback = null;
            }
        }

        private static Java.IO.File CreateImageFile()
        {
            // create a unique file name for the captured photo
            string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string imageFileName = "JPEG_" + timestamp + "_";

            // Use the application's external files directory.
            Java.IO.File storageDir = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity
                .GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);

            // Create a temporary file for use with the FileProvider API
            return Java.IO.File.CreateTempFile(imageFileName, ".jpg", storageDir);
        }
    }
}
