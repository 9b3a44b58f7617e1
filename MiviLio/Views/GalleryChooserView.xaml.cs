/*
 * Exposes a GalleryChooserViewModel as a bindable property so a parent page can bind one in, while
 * the view's inner content binds to the view itself and reaches the model through the
 * GalleryChooser path.
 */
namespace MiviLio.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class GalleryChooserView : global::Xamarin.Forms.ContentView
    {
        
        public GalleryChooserView()
        {
            this.InitializeComponent();
            // Content only exists after InitializeComponent. Binding Content rather than the view
            // leaves the view's own BindingContext inherited, so a parent's binding to
            // GalleryChooser still resolves against the parent's context.
            this.Content.BindingContext = this;
        }
        
        public MiviLio.ViewModels.GalleryChooserViewModel GalleryChooser
        {
            get
            {
                return ((MiviLio.ViewModels.GalleryChooserViewModel)(this.GetValue(GalleryChooserProperty)));
            }
            set
            {
                this.SetValue(GalleryChooserProperty, value);
            }
        }
        
        /// <summary>
        /// No default value is given, so GalleryChooser stays null until set or bound.
        /// </summary>
        public static readonly BindableProperty GalleryChooserProperty = BindableProperty.Create(nameof(GalleryChooser), typeof(MiviLio.ViewModels.GalleryChooserViewModel), typeof(GalleryChooserView));
    }
}
