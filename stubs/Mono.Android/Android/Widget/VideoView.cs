// Stand-in for Android.Widget.VideoView (and Android.Media.MediaPlayer's event args): it prepares
// by requesting the video's URL with the given headers; the duration comes from the MP4/QuickTime
// movie header (via MetadataExtractor), 0 when the content has none. The text screen shows its URI,
// state and position.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Media;
using Android.StandIn;
using MetadataExtractor.Formats.QuickTime;

namespace Android.Widget
{
    public class VideoView : Android.Views.View
    {
        private static readonly HttpClient Client = new HttpClient();
        private bool _prepared;
        private bool _failed;
        private bool _startWhenPrepared;
        private DateTime _startedAt;
        private int _position;
        private int _request;

        public VideoView(Context context)
            : base(context)
        {
        }

        public event EventHandler Prepared;

        public event EventHandler<MediaPlayer.ErrorEventArgs> Error;

        public event EventHandler Completion;

        public Android.Net.Uri VideoUri { get; private set; }

        public bool IsPlaying { get; private set; }

        /// <summary>Milliseconds; -1 until prepared.</summary>
        public int Duration { get; private set; } = -1;

        public int CurrentPosition => IsPlaying ? Math.Min(Duration, _position + (int)(DateTime.UtcNow - _startedAt).TotalMilliseconds) : _position;

        public void SetVideoURI(Android.Net.Uri uri) => SetVideoURI(uri, null);

        public void SetVideoURI(Android.Net.Uri uri, IDictionary<string, string> headers)
        {
            StopPlayback();
            VideoUri = uri;
            int request = ++_request;
            var copy = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            Task.Run(() => PrepareAsync(uri, copy)).ContinueWith(task => Phone.Main.Post(() =>
            {
                if (request != _request) return;
                if (task.Status == TaskStatus.RanToCompletion && task.Result >= 0)
                {
                    _prepared = true;
                    Duration = task.Result;
                    Prepared?.Invoke(this, EventArgs.Empty);
                    if (_startWhenPrepared) Start();
                }
                else
                {
                    _failed = true;
                    // Extra carries the HTTP status instead of Android's MediaPlayer extra codes:
                    // 404 for a 404 reply, 1 when offline, 0 when preparing threw.
                    var args = new MediaPlayer.ErrorEventArgs { What = MediaError.Unknown, Extra = task.Status == TaskStatus.RanToCompletion ? -task.Result : 0 };
                    // Handled is never read. Android's VideoView shows a "can't play" dialog when
                    // no listener handles the error, but this stub shows nothing.
                    Error?.Invoke(this, args);
                }
            }));
        }

        /// <summary>"URI preparing|playing|paused|completed|failed m:ss/m:ss"; null before a URI is set.</summary>
        public override string ScreenState
        {
            get
            {
                if (VideoUri == null) return null;
                if (_failed || !_prepared) return VideoUri + (_failed ? " failed" : " preparing");
                string Time(int ms) => TimeSpan.FromMilliseconds(Math.Max(0, ms)).ToString(@"m\:ss");
                var state = IsPlaying ? "playing" : _position >= Duration ? "completed" : "paused";
                return VideoUri + " " + state + " " + Time(CurrentPosition) + "/" + Time(Duration);
            }
        }

        // The duration in ms when the content answers OK; minus the HTTP status otherwise.
        private static async Task<int> PrepareAsync(Android.Net.Uri uri, Dictionary<string, string> headers)
        {
            byte[] content;
            if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, uri.ToString()))
                {
                    foreach (var header in headers) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    if (!Phone.Online) return -1;
                    using (var response = await Client.SendAsync(request))
                    {
                        if (!response.IsSuccessStatusCode) return -(int)response.StatusCode;
                        content = await response.Content.ReadAsByteArrayAsync();
                    }
                }
            }
            else
            {
                using (var stream = Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    content = memory.ToArray();
                }
            }
            try
            {
                var header = QuickTimeMetadataReader.ReadMetadata(new MemoryStream(content)).OfType<QuickTimeMovieHeaderDirectory>().FirstOrDefault();
                // Duration comes only from a QuickTime movie header, so WebM or Matroska content
                // prepares with duration 0, where Android reports the real length.
                return header?.GetObject(QuickTimeMovieHeaderDirectory.TagDuration) is TimeSpan duration ? (int)duration.TotalMilliseconds : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>Plays once prepared.</summary>
        public void Start()
        {
            _startWhenPrepared = true;
            if (!_prepared || IsPlaying) return;
            if (_position >= Duration) _position = 0;
            _startedAt = DateTime.UtcNow;
            IsPlaying = true;
            var started = _startedAt;
            // Completion comes from a timer on the main loop, not from decoding, so with duration
            // 0 it fires right after Start.
            Phone.Main.PostDelayed(() =>
            {
                if (!IsPlaying || _startedAt != started) return;
                IsPlaying = false;
                _position = Duration;
                Completion?.Invoke(this, EventArgs.Empty);
            }, TimeSpan.FromMilliseconds(Math.Max(0, Duration - _position)));
        }

        public void Pause()
        {
            _startWhenPrepared = false;
            if (!IsPlaying) return;
            _position = CurrentPosition;
            IsPlaying = false;
        }

        public void StopPlayback()
        {
            _request++;
            IsPlaying = false;
            _prepared = false;
            _failed = false;
            _startWhenPrepared = false;
            _position = 0;
            Duration = -1;
        }
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        public class ErrorEventArgs : EventArgs
        {
            public MediaError What { get; set; }

            public int Extra { get; set; }

            public bool Handled { get; set; }
        }
    }

    public enum MediaError
    {
        Unknown = 1,
        ServerDied = 100,
    }
}
