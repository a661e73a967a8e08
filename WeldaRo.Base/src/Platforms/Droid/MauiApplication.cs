using System;
using Android.App;
using Android.Content;

namespace WeldaRo.Base.Platforms.Droid
{
    /// <summary>
    /// Hands the app's activity results on to the library: the app's MainActivity passes what its
    /// OnActivityResult gets to ActivityResultCallback, which answers whether it was the library's.
    /// </summary>
    public static class MauiApplication
    {
        public static Func<int, Result, Intent, bool> ActivityResultCallback { get; set; }
    }
}
