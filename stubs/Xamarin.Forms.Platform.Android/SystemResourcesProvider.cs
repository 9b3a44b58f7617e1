// Stand-in for the Android platform's ISystemResourcesProvider: the Device.Styles the app's
// resources can name.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Large);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Medium);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Default);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Micro);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Default);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small);
            return resources;
        }

        private static Style LabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            // Only a font size is set here; Forms' Android provider builds these styles from the
            // theme's text appearances.
            style.Setters.Add(Label.FontSizeProperty, Device.GetNamedSize(size, typeof(Label)));
            return style;
        }
    }
}
