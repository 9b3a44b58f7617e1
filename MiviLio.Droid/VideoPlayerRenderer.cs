/*
 * Android renderer that backs each VideoPlayer with one VideoView. OnElementChanged creates the
 * view once and loads the source, and a later Source change reloads it through SetSource. The
 * VideoView's Prepared and Completion events write Status and Duration back to the element.
 * Dispose detaches both handlers and stops playback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using MiviLio.Droid;
using MiviLio.Services;
using MiviLio.Utilities;
using MiviLio.Views.Video;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(VideoPlayer), typeof(VideoPlayerRenderer))]

namespace MiviLio.Droid
{
    /// <summary>
    /// Plays a VideoPlayer's UriVideoSource in a VideoView with the session's Authorization header,
    /// and reports Status and Duration back through IVideoPlayerController.
    /// </summary>
    public class VideoPlayerRenderer : ViewRenderer<VideoPlayer, VideoView>
    {
        public VideoPlayerRenderer(Context context) : base(context)
        {
        }

        IVideoPlayerController Controller => Element;

        protected override void OnElementChanged(ElementChangedEventArgs<VideoPlayer> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // A renderer reused for a new element keeps its VideoView and its handlers; only
                // the source is reloaded.
                if (Control == null)
                {
                    var videoView = new VideoView(Context);
                    videoView.Prepared += OnVideoViewPrepared;
                    videoView.Completion += OnVideoViewCompletion;
                    SetNativeControl(videoView);
                }

                SetSource();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == VideoPlayer.SourceProperty.PropertyName)
            {
                SetSource();
            }
        }

        // Only web addresses are played; the server wants the session token on every request.
        void SetSource()
        {
            // Set before the check below, so a source that is not a UriVideoSource, or one with a
            // blank address, leaves the player NotReady.
            Controller.Status = VideoStatus.NotReady;

            if (Element.Source is UriVideoSource source && !string.IsNullOrWhiteSpace(source.Uri))
            {
                // The token is fetched anew on each load and sent in the header built from the two
                // WebService constants.
                var token = DependencyService.Get<IAuthenticationService>().GetToken();
                var headers = new Dictionary<string, string>
                {
                    { Constants.WebService.AuthorizationHeader, string.Format(Constants.WebService.AuthorizationContentFormat, token) }
                };
                Control.SetVideoURI(Android.Net.Uri.Parse(source.Uri), headers);
            }
        }

        // Playback starts as soon as the video is ready.
        void OnVideoViewPrepared(object sender, EventArgs e)
        {
            // VideoView gives milliseconds, so 90500 becomes 1 minute 30.5 seconds.
            Controller.Duration = TimeSpan.FromMilliseconds(Control.Duration);
            Control.Start();
            Controller.Status = VideoStatus.Playing;
        }

        void OnVideoViewCompletion(object sender, EventArgs e)
            => Controller.Status = VideoStatus.Paused;

        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                // The handlers are removed before StopPlayback and the base disposal, so no
                // Prepared or Completion event reaches a renderer that is being disposed.
                Control.Prepared -= OnVideoViewPrepared;
                Control.Completion -= OnVideoViewCompletion;
                Control.StopPlayback();
            }

            base.Dispose(disposing);
        }
    }
}
