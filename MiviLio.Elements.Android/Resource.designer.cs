// Resource ids as Xamarin.Android's Resource.designer.cs keeps them for this library; the
// resources are the files under Resources/.
namespace MiviLio.Elements.Android
{
    public partial class Resource
    {
        public partial class Drawable
        {
            // aapt resource value: 0x7F020000
            public static int ic_action_new = 2130837504;

            private Drawable()
            {
            }
        }
    }
}
