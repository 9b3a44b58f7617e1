using System;
using Xamarin.Forms;

namespace MiviLio.Views.Video
{
    /// <summary>
    /// A video source that names a file. File is a bindable property, so it can be set through XAML
    /// bindings. It defaults to null.
    /// </summary>
    public class FileVideoSource : VideoSource
    {
        //
        // Summary:
        //     Gets or sets the name of the file that is being accessed.
        //
        // Returns:
        //     A System.String that represents the name of the resource file.
        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }

        //
        // Summary:
        //     Bindable property for MiviLio.Views.Video.FileVideoSource.File.
        public static readonly BindableProperty FileProperty = BindableProperty.Create(propertyName: "File", returnType: typeof(string), declaringType: typeof(FileVideoSource), defaultValue: default(string));

        //
        // Summary:
        //     Creates a new MiviLio.Views.Video.FileVideoSource object.
        public FileVideoSource() { }
    }
}
