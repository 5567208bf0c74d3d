using Xamarin.Forms;

namespace ControllerApp.Behaviors
{
    /// <summary>
    /// Fades the attached view in when IsShown turns true and out when it turns false; the view is
    /// made visible before fading in and hidden once faded out.
    /// </summary>
    public class FadeBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty IsShownProperty =
            BindableProperty.Create(nameof(IsShown), typeof(bool), typeof(FadeBehavior), false,
                propertyChanged: (bindable, oldValue, newValue) => ((FadeBehavior) bindable).Fade((bool) newValue));

        private VisualElement _element;

        public bool IsShown
        {
            get => (bool) GetValue(IsShownProperty);
            set => SetValue(IsShownProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;

            // The current state is applied at once, without animation.
            _element.Opacity = IsShown ? 1 : 0;
            _element.IsVisible = IsShown;
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _element = null;
            base.OnDetachingFrom(bindable);
        }

        private async void Fade(bool isShown)
        {
            var element = _element;
            if (element == null)
                return;

            if (isShown)
            {
                element.Opacity = 0;
                element.IsVisible = true;
                await element.FadeTo(1);
            }
            else
            {
                await element.FadeTo(0);
                // A show that started during the fade-out keeps the view visible.
                if (!IsShown)
                    element.IsVisible = false;
            }
        }
    }
}
