// Stand-in for Prism.Forms (not served here): attaches a view model, built by the container, to a view (registered pair first, then the Views->ViewModels naming convention).
using System;
using System.Collections.Generic;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is bool b && b)
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable);
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> Registered = new Dictionary<Type, Type>();
        private static Func<object, Type, object> _factory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> factory) => _factory = factory;

        /// <summary>
        /// This stub keeps only a pairing of view type to view-model type. Prism's
        /// ViewModelLocationProvider also accepts a view-model factory for each view, which this
        /// stub lacks.
        /// </summary>
        public static void Register(Type viewType, Type viewModelType)
        {
            lock (Registered) Registered[viewType] = viewModelType;
        }

        public static Type GetViewModelType(Type viewType)
        {
            lock (Registered)
            {
                if (Registered.TryGetValue(viewType, out var registered)) return registered;
            }
            string fullName = viewType.FullName;
            if (fullName == null) return null;
            string vmName = fullName.Replace(".Views.", ".ViewModels.");
            vmName += vmName.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(vmName, false);
        }

        internal static void AutoWireViewModelChanged(BindableObject view)
        {
            var vmType = GetViewModelType(view.GetType());
            if (vmType == null) return;
            view.BindingContext = _factory(view, vmType);
        }
    }
}
