/*
 * Holds one user key for binding: its ID, owner, number, type, and the key data as bytes or as
 * representation text. Setting Type refreshes the read-only Title from the type's description, or
 * the not-set text when cleared. Setting Key or Representation raises IsNotEmpty and
 * KeyCardRepresentation, which derive the displayed card number from whichever data is present.
 */
using ControllerApp.Constants;
using ControllerApp.Extensions;
using Prism.Mvvm;
using System;
using System.Linq;
using XamBasePacket.Extensions;

namespace ControllerApp.Models
{
    /// <summary>
    /// Представление ключей
    /// </summary>
    public class KeyVm : BindableBase
    {
        private string _title;
        /// <summary>
        /// Gets/sets title.
        /// </summary>
        public string Title
        {
            get => _title;
            private set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Gets/sets key ID.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets/sets user ID.
        /// </summary>
        public int KeyUserId { get; set; }

        /// <summary>
        /// Gets/sets key number.
        /// </summary>
        public KeyNumber Number { get; set; }

        private UserKeyType? _type;
        /// <summary>
        /// Gets/sets key type.
        /// </summary>
        public UserKeyType? Type
        {
            get => _type;
            set => SetProperty(ref _type, value, OnChanged);
        }

        private void OnChanged()
        {
            // A cleared type gets the not-set title and returns before the other two notifications
            // are raised.
            if (!Type.HasValue)
            {
                Title = Resources.AppResource.NotSet;
                return;
            }

            // The nullable enum is boxed to Enum so the Enum extension GetDescription can be
            // called on it.
            Title = ((Enum)Type).GetDescription();
            RaisePropertyChanged(nameof(IsNotEmpty));
            RaisePropertyChanged(nameof(KeyCardRepresentation));
        }

        /// <summary>
        /// Gets/sets raw key number as <see cref="uint"/>.
        /// </summary>
        public uint RawKey { get; set; }

        private byte[] _key;
        /// <summary>
        /// Gets/sets key number as bytes array.
        /// </summary>
        public byte[] Key
        {
            get => _key;
            set => SetProperty(ref _key, value, () =>
            {
                RaisePropertyChanged(nameof(IsNotEmpty));
                RaisePropertyChanged(nameof(KeyCardRepresentation));
            });
        }

        private string _representation;
        public string Representation
        {
            get => _representation;
            set => SetProperty(ref _representation, value, () => 
            {
                RaisePropertyChanged(nameof(IsNotEmpty));
                RaisePropertyChanged(nameof(KeyCardRepresentation));
            });
        }

        /// <summary>
        /// Gets/sets additional data.
        /// </summary>
        public string AdditionalData { get; set; }

        public string KeyCardRepresentation
        {
            get
            {
                // A null Type does not equal ViKey, so a key with data but no type still shows a
                // representation; ViKey keys always show an empty one.
                if (!IsNotEmpty || Type == UserKeyType.ViKey)
                    return string.Empty;

                return GetRepresentation();
            }
        }

        public bool IsNotEmpty => (Key != null && Key.Any()) || !string.IsNullOrEmpty(Representation);

        private string GetRepresentation()
        {
            // Reached only when IsNotEmpty holds, so an empty Representation here means Key has at
            // least one byte.
            if (string.IsNullOrEmpty(Representation))
                return Key.GetCardNumber().ToString();

            if (!Representation.Contains(";"))
                return Representation;

            // Text such as "12;34" comes back as "12,34"; text with no semicolon is returned as
            // is.
            return string.Join(",", Representation.Split(';'));
        }

        public void ClearKey()
        {
            // Each setter raises its own notifications, and nulling Type resets Title to the
            // not-set text.
            Representation = null;
            Key = null;
            Type = null;
        }
    }

    
}
