// Stand-in for FFImageLoading.Forms.CachedImageEvents: arguments of CachedImage's events.
using System;
using FFImageLoading.Work;

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        /// <summary>
        /// Carries only ImageInformation here; FFImageLoading's version also has a LoadingResult.
        /// </summary>
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation)
            {
                ImageInformation = imageInformation;
            }

            public ImageInformation ImageInformation { get; }
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception { get; }
        }
    }
}
