// Stand-in for Prism.Forms (not served here): runs a bound command when a named event of the attached element fires.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// This stub has none of Prism's CommandParameter, EventArgsConverter and
    /// EventArgsConverterParameter properties.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsParameterPathProperty =
            BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        private VisualElement _associated;
        private EventInfo _event;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>Dotted property path read from the event arguments to form the command parameter (e.g. "Item").</summary>
        public string EventArgsParameterPath
        {
            get => (string)GetValue(EventArgsParameterPathProperty);
            set => SetValue(EventArgsParameterPathProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associated = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event '{EventName}' on {bindable.GetType().Name}");
            _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised))
                .CreateDelegate(_event.EventHandlerType, this);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            if (_event != null && _handler != null) _event.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnAssociatedBindingContextChanged;
            _associated = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnAssociatedBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _associated?.BindingContext;
        }

        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            var command = Command;
            if (command == null) return;
            // With no path set, the event arguments themselves become the parameter here; Prism
            // starts from CommandParameter, which is null when unset.
            object parameter = eventArgs;
            if (!string.IsNullOrEmpty(EventArgsParameterPath))
            {
                foreach (var name in EventArgsParameterPath.Split('.'))
                {
                    if (parameter == null) break;
                    // A name that matches no property gives null here and the walk stops; Prism
                    // throws MissingMemberException instead.
                    parameter = parameter.GetType().GetRuntimeProperty(name)?.GetValue(parameter);
                }
            }
            if (command.CanExecute(parameter)) command.Execute(parameter);
        }
    }
}
