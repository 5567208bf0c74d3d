using System;
using System.Collections.Generic;
using System.Linq;
using ControllerApp.Entities;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;

namespace ControllerApp.Models
{
    /// <summary>
    /// Представление пользователя
    /// </summary>
    public class KeyUserVm : EntityViewModel<KeyUser>, ISwipeItem
	{
        /// <summary>
        /// Gets/sets user ID.
        /// </summary>
        public int Id { get; set; }

		private string _name;
		/// <summary>
		/// Gets/sets user name.
		/// </summary>
		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		private string _surname;
		/// <summary>
		/// Gets/sets surname of user.
		/// </summary>
		public string Surname
		{
			get => _surname;
			set => SetProperty(ref _surname, value);
		}


		public bool IsSwiped { get; set; }

        /// <summary>
        /// Gets/sets department ID.
        /// </summary>
        public int? DepartmentId { get; set; }

        private DepartmentVm _department;

        /// <summary>
        /// Gets/sets department model.
        /// </summary>
        public DepartmentVm Department
        {
            get => _department;
            set => SetProperty(ref _department, value);
        }

        /// <summary>
		/// Gets/sets user photo.
		/// </summary>
		public string Photo { get; set; }

        /// <summary>
        /// Gets/sets user e-mail.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets/sets user phone.
        /// </summary>
        public string Phone { get; set; }

        private bool _isActive;
        /// <summary>
        /// Gets/sets is user active.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            // The key image depends on IsActive, so it is raised as well. Changes to DateEnd or
            // Keys raise nothing.
            set => SetProperty(ref _isActive, value, () => RaisePropertyChanged(nameof(KeyImage)));
        }

        private bool _antipassback;

        /// <summary>
        /// Gets/sets antipassback usent.
        /// </summary>
        public bool Antipassback
        {
            get => _antipassback;
            set => SetProperty(ref _antipassback, value);
        }

        private bool _selected;

        /// <summary>
        /// Gets/sets whether is row selected.
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        /// <summary>
        /// Gets/sets date end.
        /// </summary>
        public DateTime? DateEnd { get; set; }

        private bool _lastSavedOffline;
        /// <summary>
        /// Gets/sets last saved offline.
        /// </summary>
        public bool LastSavedOffline
        {
            get => _lastSavedOffline;
            set => SetProperty(ref _lastSavedOffline, value);
        }

        /// <summary>
        /// Gets/sets company for key binding.
        /// </summary>
        public int? CompanyId { get; set; }

        private KeyType _keyType;

        /// <summary>
        /// Gets/sets key type.
        /// </summary>
        public KeyType KeyType
        {
            get => _keyType;
            set => SetProperty(ref _keyType, value,  OnKeyTypeChanged);
        }

        private void OnKeyTypeChanged()
        {
            RaisePropertyChanged(nameof(KeyTypeModel));
        }

        /// <summary>
        /// A new model is made on each read, so value equality in KeyTypeVm is what lets pickers
        /// match it.
        /// </summary>
        public KeyTypeVm KeyTypeModel => new KeyTypeVm(KeyType);

        /// <summary>
        /// Gets/sets access right group.
        /// </summary>
        public Nullable<int> KeyUserAccessRightsId { get; set; }

        /// <summary>
        /// Gets/sets access right group.
        /// </summary>
        public KeyUserAccessRightsVm KeyUserAccessRights { get; set; }

        /// <summary>
		/// Gets/sets user keys.
		/// </summary>
		public virtual IList<UserKey> Keys { get; set; }

		/// <summary>
		/// Gets user full name.
		/// </summary>
		public string Fullname => $"{Name} {Surname}";

		public int RemoteId { get; set; }

        /// <summary>
        /// Order matters: blocked comes before validity, and validity before whether any key is
        /// set.
        /// </summary>
        public string KeyImage
        {
            get
            {
                if (!IsActive)
                    return ImageNameHelper.KeyBlocked;

                // A user without an end date is never expired, although IsExpired alone returns
                // true for that case.
                if (IsUnlimited() || !IsExpired())
                {
                    if (!AnyKey())
                        return ImageNameHelper.KeyNotSet;

                    return ImageNameHelper.KeySet;
                }

                return ImageNameHelper.KeyExpired;
            }
        }

        private bool AnyKey()
        {
            var keys = Keys;

            if (keys == null)
                return false;

            return keys.Any();
        }

        public bool IsExpired()
        {
            // Compared by date only, so a user ending today is still valid until the day changes.
            if (DateEnd.HasValue)
                return DateEnd.Value.Date < DateTime.Today;

            // No end date counts as expired here; IsUnlimited covers that case.
            return true;
        }

        public bool IsUnlimited()
        {
            return !DateEnd.HasValue;
        }

        public override string ToString() => Fullname;
    }
}
