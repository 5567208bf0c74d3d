using ControllerApp.Entities;
using ControllerApp.Interfaces;
using Prism.Mvvm;

namespace ControllerApp.Models
{
    /// <summary>
    /// Represent key access schedule vm.
    /// </summary>
    public class KeyAccessScheduleVm : EntityViewModel<KeyAccessSchedule>, ISwipeItem
	{
		private int _id;
		/// <summary>
		/// Gets/sets schedule ID.
		/// </summary>
		public int Id
		{
			get => _id;
			// IsPredefined is derived from Id, so it is raised whenever Id changes.
			set => SetProperty(ref _id, value, () => RaisePropertyChanged(nameof(IsPredefined)));
		}

		private string _name;
		/// <summary>
		/// Gets/sets schedule name.
		/// </summary>
		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public bool IsSwiped { get; set; }

		/// <summary>
		/// Gets status that indicate predefined schedule or not.
		/// </summary>
		public bool IsPredefined => Id == 1;
	}
}
