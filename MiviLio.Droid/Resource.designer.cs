// Resource ids as Xamarin.Android's Resource.designer.cs keeps them for the app; the resources
// are the files under Resources/.
namespace MiviLio.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            // aapt resource value: 0x7F030000
            public const int Tabbar = 2130903040;

            // aapt resource value: 0x7F030001
            public const int Toolbar = 2130903041;

            private Layout()
            {
            }
        }
    }
}
