// Stand-in for XamEffects (not served here): Commands.Tap/TapParameter wire a tap gesture on the view that runs the command with the parameter.
using System.Windows.Input;
using Xamarin.Forms;

namespace XamEffects
{
    public static class Commands
    {
        public static readonly BindableProperty TapProperty =
            BindableProperty.CreateAttached("Tap", typeof(ICommand), typeof(Commands), null,
                propertyChanged: (b, o, n) => Sync(b));

        public static readonly BindableProperty TapParameterProperty =
            BindableProperty.CreateAttached("TapParameter", typeof(object), typeof(Commands), null,
                propertyChanged: (b, o, n) => Sync(b));

        // The recognizer this class added to a view, so it is updated or removed and never doubled.
        private static readonly BindableProperty RecognizerProperty =
            BindableProperty.CreateAttached("TapRecognizer", typeof(TapGestureRecognizer), typeof(Commands), null);

        public static ICommand GetTap(BindableObject view) => (ICommand)view.GetValue(TapProperty);

        public static void SetTap(BindableObject view, ICommand value) => view.SetValue(TapProperty, value);

        public static object GetTapParameter(BindableObject view) => view.GetValue(TapParameterProperty);

        public static void SetTapParameter(BindableObject view, object value) => view.SetValue(TapParameterProperty, value);

        /// <summary>
        /// The tap is wired through a TapGestureRecognizer added to the view; XamEffects itself
        /// attaches a platform effect for Commands.Tap instead.
        /// </summary>
        private static void Sync(BindableObject bindable)
        {
            if (!(bindable is View view)) return;

            var command = GetTap(view);
            var recognizer = (TapGestureRecognizer)view.GetValue(RecognizerProperty);

            if (command == null)
            {
                if (recognizer != null)
                {
                    view.GestureRecognizers.Remove(recognizer);
                    view.ClearValue(RecognizerProperty);
                }
                return;
            }

            if (recognizer == null)
            {
                recognizer = new TapGestureRecognizer();
                view.SetValue(RecognizerProperty, recognizer);
                view.GestureRecognizers.Add(recognizer);
            }
            recognizer.Command = command;
            recognizer.CommandParameter = GetTapParameter(view);
        }
    }
}
