/*
 * An HttpContent that copies a source stream to the request stream and reports progress after each
 * chunk. It owns the source stream and disposes it along with itself.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace MiviLio.Utilities
{
    /// <summary>
    /// Sends a stream in buffer-sized chunks and reports each chunk through Progress.
    /// </summary>
    public class ProgressStreamContent : HttpContent
    {
        private readonly Stream _content;
        private readonly int _bufferSize;

        public ProgressDelegate Progress { get; set; }

        public ProgressStreamContent(Stream content, int bufferSize)
        {
            _content = content;
            _bufferSize = bufferSize;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            // Expected is the stream's Length, or -1 when the stream cannot seek. With a
            // 10000-byte stream and a 4096-byte buffer, Progress gets (4096, 4096, 10000), then
            // (4096, 8192, 10000), then (1808, 10000, 10000).
            TryComputeLength(out long expected);
            var buffer = new byte[_bufferSize];
            long sent = 0;
            int read;
            while ((read = await _content.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await stream.WriteAsync(buffer, 0, read);
                sent += read;
                Progress?.Invoke(read, sent, expected);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            length = _content.CanSeek ? _content.Length : -1;
            return _content.CanSeek;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the content also disposes the stream passed to the constructor, so
                // callers must not use that stream afterwards.
                _content.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
