// Stand-in for XamBasePacket (not served here): attached bool "On" that adds or removes a TEffect on the element.
using System.Linq;
using Xamarin.Forms;

namespace XamBasePacket.Effects
{
    public static class BaseOptions<TEffect> where TEffect : Effect, new()
    {
        public static readonly BindableProperty OnProperty = BindableProperty.CreateAttached(
            "On", typeof(bool), typeof(BaseOptions<TEffect>), false, propertyChanged: OnOffChanged);

        private static void OnOffChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Element element))
                return;

            var existing = element.Effects.FirstOrDefault(e => e is TEffect);
            if ((bool)newValue)
            {
                if (existing == null)
                    element.Effects.Add(new TEffect());
            }
            else if (existing != null)
            {
                element.Effects.Remove(existing);
            }
        }
    }
}
