/*
 * Routing effect that resolves to the platform frame-shadow effect by id.
 */
using Xamarin.Forms;

namespace ControllerApp.Effects
{
    public class FrameShadowEffect : RoutingEffect
    {
        public FrameShadowEffect() : base("ControllerApp.FrameShadowPlatformEffect")
        {
        }
    }
}
