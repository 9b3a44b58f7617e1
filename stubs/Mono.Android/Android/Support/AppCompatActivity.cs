// Stand-in for Android.Support.V7.App.AppCompatActivity (support library): an Activity.
namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
