/*
 * Holds a department's ID and name for binding on top of the entity wrapper, and gives it value
 * equality over those two fields, so two instances with the same name and ID count as one
 * department in comparisons and hash sets.
 */
using ControllerApp.Interfaces;
using Prism.Mvvm;
using System;

namespace ControllerApp.Models
{
    /// <summary>
    /// Department Vm.
    /// </summary>
    public class DepartmentVm : EntityViewModel<Entities.Department>, ISwipeItem, IEquatable<DepartmentVm>
	{
		/// <summary>
		/// Department name.
		/// </summary>
		private string _name;

		/// <summary>
		/// Gets/sets department ID.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Gets/sets department name.
		/// </summary>
		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}
        public bool IsSwiped { get; set; }
        
        public bool Equals(DepartmentVm other)
        {
			if (other is null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			// The hash code is built from the same two fields, and both are settable, so a change
			// to Name or Id also changes the hash.
			return _name == other._name && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
			if (obj == null)
				return false;

			if (this == obj)
				return true;

			// Requires an exact type match, so an instance of a derived type never equals a plain
			// DepartmentVm here.
			if (obj.GetType() != this.GetType())
				return false;

			return Equals((DepartmentVm)obj);
        }

        public override int GetHashCode()
        {
			return HashCode.Combine(_name, Id);
        }
    }
}
