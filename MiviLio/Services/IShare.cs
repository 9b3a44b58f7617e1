/*
 * Shares an ImageSource as a file, with its MIME type, a provider authority, a file name, a
 * subject, a message and a title.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiviLio.Services
{
    public interface IShare
    {
        Task ShareImage(string subject, string message, string title, string contentType, string authority, string fileName, ImageSource imageSource);
    }
}
