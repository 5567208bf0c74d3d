using Prism.Mvvm;

namespace ControllerApp.Models
{
	/// <summary>
	/// Implements basic selection state Vm.
	/// </summary>
	/// <typeparam name="T">Vm type to wrap</typeparam>
	public class BaseSelectionVm <T> : BindableBase
	{
		private bool _isSelected;
		/// <summary>
		/// Gets/sets selection state.
		/// </summary>
		public bool IsSelected
		{
			get => _isSelected;
			// SetProperty raises PropertyChanged only when the new value differs, so re-selecting
			// an already selected item notifies no one.
			set => SetProperty(ref _isSelected, value);
		}

		private T _data;
		/// <summary>
		/// Gets/sets related wrapped data.
		/// </summary>
		public T Data
		{
			get => _data;
			// Data may be any type, including null for reference types; this wrapper never
			// inspects it.
			set => SetProperty(ref _data, value);
		}
	}
}
