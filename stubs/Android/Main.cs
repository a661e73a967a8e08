// Stand-in for Android starting the app: compiled into the app's head as its entry point, it hands
// the head to the launcher.
Android.App.Launcher.Start(System.Reflection.Assembly.GetEntryAssembly());
