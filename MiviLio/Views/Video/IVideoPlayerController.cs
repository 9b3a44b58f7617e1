/*
 * Exposes a video player's status and duration as settable values. NotReady is the first
 * VideoStatus member, so it is the default value.
 */
using System;
using Xamarin.Forms;

namespace MiviLio.Views.Video
{
    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }

        TimeSpan Duration { get; set; }
    }

    public enum VideoStatus { NotReady, Playing, Paused }
}
