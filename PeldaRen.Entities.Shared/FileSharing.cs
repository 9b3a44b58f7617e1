/*
 * Holds a file's original and temporary paths with its content type, both as an enum and as text.
 */
namespace PeldaRen.Entities.Shared
{
    public class FileSharing
    {
        public string OriginalPath { get; set; }
        public string TemporaryPath { get; set; }
        public ContentType ContentType { get; set; }
        public string ContentTypeString { get; set; }
    }
}
