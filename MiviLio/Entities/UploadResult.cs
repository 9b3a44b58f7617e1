/*
 * Outcome of uploading one file, and the message shown for it. ToString checks the fields in order
 * of priority: a returned file ID means success; otherwise an exception selects the not-unique or
 * the general failure text; if neither is set, the result is reported as unknown.
 */
using MiviLio.Resx;
using PeldaRen.Entities.Shared;
using System;
using System.IO;

namespace MiviLio.Entities
{
    public class UploadResult
    {
        public FileSharing File { get; set; }
        public long? FileID { get; set; }
        public Exception Exception { get; set; }

        public override string ToString()
        {
            // File must be set, because its OriginalPath supplies the name used in every message.
            string filename = Path.GetFileName(File.OriginalPath);

            // Success wins even when an Exception is also set.
            if (FileID.HasValue)
            {
                return string.Format(AppResources.FileUploadSuccessFormat, filename, FileID.Value);
            }
            else
                if (Exception != null)
            {
                // A file rejected as not unique gets its own message, without the exception text.
                if (Exception is FileNotUniqueException)
                {
                    return string.Format(AppResources.FileUploadNotUniqueExceptionFormat, filename);
                }
                else
                {
                    return string.Format(AppResources.FileUploadExceptionFormat, filename, Exception.Message);
                }
            }

            return string.Format(AppResources.FileUploadUnknownFormat, filename);
        }
    }
}
