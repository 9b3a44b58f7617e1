using Xamarin.Forms;

namespace MiviLio.Views.Effects
{
    /// <summary>
    /// Dims a disabled button; the platform effect is exported as
    /// "MiviLio.OpacityDisabledButtonEffect".
    /// </summary>
    public class OpacityDisabledButtonEffect : RoutingEffect
    {
        public OpacityDisabledButtonEffect() : base("MiviLio.OpacityDisabledButtonEffect")
        {
        }
    }
}
