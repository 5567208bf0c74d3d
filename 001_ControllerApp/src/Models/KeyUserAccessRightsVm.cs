/*
 * Holds an access rights group's ID, name and description for binding, and copies name and
 * description into the wrapped database entity as they change. Equality and hashing cover name,
 * description and ID, never the entity itself.
 */
using ControllerApp.Interfaces;
using System;

namespace ControllerApp.Models
{
    /// <summary>
    /// Key User Access Rights.
    /// </summary>
    public class KeyUserAccessRightsVm : EntityViewModel<Entities.KeyUserAccessRights>, ISwipeItem, IEquatable<KeyUserAccessRightsVm>
    {
        private string _name;
        private string _description;

        public int Id { get; set; }

        public string Name
        {
            get => _name;
            // The callback runs only when SetProperty sees a new value, then copies it to
            // DbEntity; the null check covers SetEntity having been given null, since the wrapper
            // starts with a fresh entity.
            set => SetProperty(ref _name, value, () =>
            {
                if (DbEntity != null)
                    DbEntity.Name = Name;
            });
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value, () =>
            {
                if (DbEntity != null)
                    DbEntity.Description = Description;
            });
        }

        public bool IsSwiped { get; set; }

        public bool Equals(KeyUserAccessRightsVm other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Compares the backing fields directly, so two null names or descriptions count as
            // equal.
            return _name == other._name && 
                _description == other._description &&
                Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (obj.GetType() != this.GetType())
                return false;

            return Equals((KeyUserAccessRightsVm)obj);
        }

        public override int GetHashCode()
        {
            // Built from the same three fields Equals compares, so equal instances hash alike.
            return HashCode.Combine(_name, _description, Id);
        }
    }
}
