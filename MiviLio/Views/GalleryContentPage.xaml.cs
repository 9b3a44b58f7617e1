/*
 * Binds the supplied gallery view model as the page's binding context, loads its items when the
 * page appears with an empty collection, and sends the add-new event to the view model's
 * image-selection command.
 */
using MiviLio.ViewModels;
using MiviLio.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GalleryContentPage : ContentPage
    {
        public GalleryContentModel ViewModel { get; set; }

        public GalleryContentPage(GalleryContentModel galleryContentModel)
        {
            InitializeComponent();

            BindingContext = ViewModel = galleryContentModel;
        }

        protected override void OnAppearing()
        {
            // While items exist, showing the page again does not reload them.
            if (ViewModel.Items.Count == 0)
            {
                ViewModel.LoadItemsCommand.Execute(null);
            }
        }
		
        public void OnAddNew(object sender, EventArgs e)
        {
            ViewModel.SelectImageCommand.Execute(null);
        }
    }
}
