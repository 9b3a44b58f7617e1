/*
 * Asks the user for a video and returns a string for the chosen file.
 */
using System.Threading.Tasks;

namespace MiviLio.Views.Video
{
    public interface IVideoPicker
    {
        Task<string> GetVideoFileAsync();
    }
}
