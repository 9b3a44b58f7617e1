// Stand-in for FFImageLoading.Forms.CachedImage: a Forms view that loads its Source through
// ImageService (once CachedImageRenderer.Init ran) and reports Success or Error on the main thread.
using System;
using Android.StandIn;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Work;
using SkiaSharp;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(ImageSource), typeof(CachedImage), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).Load());

        /// <summary>
        /// The placeholders, DownsampleToViewSize and FadeAnimationEnabled are stored but never
        /// read in this stub, while FFImageLoading shows the placeholders, downsamples to the view
        /// and fades the image in.
        /// </summary>
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(
            nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(
            nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(
            nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create(
            nameof(FadeAnimationEnabled), typeof(bool), typeof(CachedImage), true);

        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(
            nameof(IsLoading), typeof(bool), typeof(CachedImage), false);

        /// <summary>Measure by the loaded image's proportions within the constraints.</summary>
        public static bool FixedOnMeasureBehavior { get; set; }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ErrorPlaceholder
        {
            get => (ImageSource)GetValue(ErrorPlaceholderProperty);
            set => SetValue(ErrorPlaceholderProperty, value);
        }

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        public bool FadeAnimationEnabled
        {
            get => (bool)GetValue(FadeAnimationEnabledProperty);
            set => SetValue(FadeAnimationEnabledProperty, value);
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            private set => SetValue(IsLoadingProperty, value);
        }

        /// <summary>What the last finished load found; null while loading or after an error.</summary>
        public ImageInformation ImageInformation { get; private set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        private async void Load()
        {
            var source = Source;
            ImageInformation = null;
            string url = (source as UriImageSource)?.Uri?.AbsoluteUri;
            // Only a UriImageSource loads in this stub; any other source loads nothing and raises
            // neither event, whereas FFImageLoading also loads file, stream and embedded sources.
            if (url == null || !CachedImageRenderer.IsInitialized)
            {
                IsLoading = false;
                return;
            }
            IsLoading = true;
            ImageInformation information = null;
            Exception error = null;
            try
            {
                var bytes = await ImageService.Instance.GetBytesAsync(url).ConfigureAwait(false);
                using (var data = SKData.CreateCopy(bytes))
                using (var codec = SKCodec.Create(data))
                {
                    if (codec == null) throw new InvalidOperationException("Not an image: " + url);
                    information = new ImageInformation { Path = url, OriginalWidth = codec.Info.Width, OriginalHeight = codec.Info.Height };
                }
            }
            catch (Exception exception)
            {
                error = exception;
            }
            Phone.Main.Post(() =>
            {
                // A newer source (a recycled cell) replaces this load.
                if (Source != source) return;
                IsLoading = false;
                ImageInformation = information;
                if (error == null)
                {
                    InvalidateMeasure();
                    Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(information));
                }
                else
                {
                    Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs(error));
                }
            });
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var information = ImageInformation;
            if (!FixedOnMeasureBehavior || information == null || information.OriginalWidth == 0 || information.OriginalHeight == 0)
            {
                return base.OnMeasure(widthConstraint, heightConstraint);
            }
            double scale = Math.Min(1, Math.Min(widthConstraint / information.OriginalWidth, heightConstraint / information.OriginalHeight));
            return new SizeRequest(new Size(information.OriginalWidth * scale, information.OriginalHeight * scale));
        }
    }
}
