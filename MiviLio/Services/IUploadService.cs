/*
 * Uploads the given file bytes as described by an Upload, reports progress through the callback
 * and returns a long result.
 */
using MiviLio.Utilities;
using PeldaRen.Entities.Shared.Endpoint;
using System.Threading.Tasks;

namespace MiviLio.Services
{
    public interface IUploadService
    {
        Task<long> Upload(Upload upload, ProgressDelegate progressDelegate, byte[] fileContext);
    }
}
