/*
 * Xamarin.Forms view for a video. The app sets Source, and the platform renderer writes Status and
 * Duration. Status starts as NotReady and Duration as zero until the renderer reports them.
 */
using System;
using Xamarin.Forms;

namespace MiviLio.Views.Video
{
    /// <summary>
    /// Plays Source; the platform renderer reports Status and Duration through
    /// IVideoPlayerController, and every change of Status raises UpdateStatus.
    /// </summary>
    public class VideoPlayer : View, IVideoPlayerController
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer));

        /// <summary>
        /// The callback runs only when the stored value actually changes, so setting the same
        /// Status twice raises UpdateStatus once; the sender is the player.
        /// </summary>
        public static readonly BindableProperty StatusProperty =
            BindableProperty.Create(nameof(Status), typeof(VideoStatus), typeof(VideoPlayer), VideoStatus.NotReady,
                propertyChanged: (bindable, oldValue, newValue) => ((VideoPlayer)bindable).UpdateStatus?.Invoke(bindable, EventArgs.Empty));

        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(TimeSpan), typeof(VideoPlayer), TimeSpan.Zero);

        public event EventHandler UpdateStatus;

        /// <summary>
        /// Has no default, so it is null until set; the Android renderer then leaves the player
        /// NotReady.
        /// </summary>
        public VideoSource Source
        {
            get { return (VideoSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public VideoStatus Status
        {
            get { return (VideoStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
    }
}
