/*
 * Switches how the soft keyboard affects the page: resizing it or panning it.
 */
namespace MiviLio.Services
{
    public interface IKeyboardService
    {
        void SetResize();

        void SetPan();
    }
}
