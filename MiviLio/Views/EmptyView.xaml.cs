using System;
using MiviLio.Resx;
using MiviLio.Services;


using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyView : ContentView
    {
        public EmptyView()
        {
            // Runs first so Message exists before its text is set.
            InitializeComponent();

            // The static event holds this view only weakly, so a discarded view can go; its
            // handler leaves the event at the first change after that.
            var view = new WeakReference<EmptyView>(this);
            EventHandler<ConnectivityChangedEventArgs> handler = null;
            handler = (sender, e) =>
            {
                if (view.TryGetTarget(out var target)) target.Connectivity_ConnectivityChanged(sender, e);
                else Connectivity.ConnectivityChanged -= handler;
            };
            Connectivity.ConnectivityChanged += handler;

            Message.Text = WebServiceBase.IsConnected ? AppResources.EmptyList : AppResources.EmptyListOffline;
        }

        void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only a lost connection changes the text; getting the connection back leaves the
            // offline message in place until a new view is created.
            if (!WebServiceBase.IsConnected)
            {
                Message.Text = AppResources.EmptyListOffline;
            }
        }
    }
}
