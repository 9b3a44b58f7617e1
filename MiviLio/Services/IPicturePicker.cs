/*
 * Lets the user pick files of a given ContentType and returns them as FileSharing entries, after
 * showing the given text.
 */
using PeldaRen.Entities.Shared;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiviLio.Services
{
    public interface IPicturePicker
    {
        Task<List<FileSharing>> GetImageStreamAsync(string displayText, ContentType contentType);

        Task<List<FileSharing>> OpenGallery(string displayText, ContentType contentType);
    }
}
