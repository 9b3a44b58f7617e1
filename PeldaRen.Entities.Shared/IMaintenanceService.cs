/*
 * Exposes a single operation, ResetAll, which takes no arguments and returns nothing.
 */
namespace PeldaRen.Entities.Shared
{
    public interface IMaintenanceService
    {
        void ResetAll();
    }
}
