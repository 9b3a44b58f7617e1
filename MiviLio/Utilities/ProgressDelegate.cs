/*
 * Progress callback that takes three byte counts, the type IUploadService.Upload uses to report
 * progress.
 */
namespace MiviLio.Utilities
{
    public delegate void ProgressDelegate(long bytes, long totalBytes, long totalBytesExpected);
}
