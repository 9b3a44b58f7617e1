/*
 * Plays a video from a caller-supplied view model, showing a localized loading label until the
 * player first reports a status other than NotReady.
 */
using MiviLio.Resx;
using MiviLio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPage : ContentPage
    {
        public VideoViewModel ViewModel { get; set; }

        public VideoPage(VideoViewModel videoViewModel)
        {
            InitializeComponent();

            Loading.Text = AppResources.Loading;
            BindingContext = ViewModel = videoViewModel;

            player.UpdateStatus += Player_UpdateStatus;
        }

        void Player_UpdateStatus(object sender, EventArgs e)
        {
            if (player.Status != Video.VideoStatus.NotReady && Loading.IsVisible)
            {
                Loading.IsVisible = false;
                // Unsubscribing after the first ready status means later status changes never
                // touch the label again.
                player.UpdateStatus -= Player_UpdateStatus;
            }
        }
    }
}
