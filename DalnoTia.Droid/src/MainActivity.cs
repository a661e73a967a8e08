using Android.App;
using Android.OS;

namespace DalnoTia.Droid
{
    [Activity(Label = "DalnoTia", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
#if WORKSHOP
            LoadApplication(new App(BelderixAppType.WORKSHOP));
#else
            LoadApplication(new App());
#endif
        }
    }
}
