using System;
using Prism.Mvvm;

namespace ControllerApp.Models
{
    /// <summary>
    /// Base bindable class for enums with model dedcribe type (Code, Name, Description).
    /// </summary>
    /// <typeparam name="T">Type code describe enum.</typeparam>
    public class BaseTypeBindableBase<T> : BindableBase where T : Enum
    {
        /// <summary>
        /// Type code.
        /// </summary>
        private T _code;

        /// <summary>
        /// Name text.
        /// </summary>
        private string _name;

        /// <summary>
        /// Description text.
        /// </summary>
        private string _description;

        /// <summary>
        /// Indicate is true if type is selected.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Creates type model with parametrs.
        /// </summary>
        /// <param name="type">Code</param>
        /// <param name="name">Name</param>
        /// <param name="description">Description</param>
        /// <param name="selected">Is true if type is selected</param>
        public BaseTypeBindableBase(T type, string name, string description = null, bool selected = false)
        {
            // Code is set first, so an OnCodeChanged override runs while Name, Description and
            // IsSelected are still unset.
            Code = type;
            Name = name;
            Description = description;
            IsSelected = selected;
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        public BaseTypeBindableBase() { }

        /// <summary>
        /// Gets/sets type.
        /// </summary>
        public T Code
        {
            get => _code;
            // OnCodeChanged runs only after Code actually changes, so derived classes can refresh
            // dependent properties without repeated notifications.
            set => SetProperty(ref _code, value, OnCodeChanged);
        }

        /// <summary>
        /// Hook for derived types; it is also reached from the constructor, so overrides run before
        /// the derived constructor body.
        /// </summary>
        protected virtual void OnCodeChanged()
        {
        }

        /// <summary>
        /// Gets/sets name of type.
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Gets/sets description of type.
        /// </summary>
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// Gets/sets selection type.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
