/*
 * Wraps a KeyType code as a selectable item whose name and description come from resources for
 * that code, and builds a two-line title from them for display. Equality and hashing use only the
 * code, so two instances for the same key type are equal whatever their name, description or
 * selection state.
 */
using ControllerApp.Entities;
using ControllerApp.Extensions;
using System;
using Xamarin.Forms;

namespace ControllerApp.Models
{
    public class KeyTypeVm : BaseTypeBindableBase<KeyType>, IEquatable<KeyTypeVm>
    {
        public KeyTypeVm(KeyType code) : base(code, code.ToTextResource(), code.KeyTypeDescription())
        {
            RaisePropertyChanged(nameof(FormattedTitle));
        }

        public FormattedString FormattedTitle
        {
            get 
            {
                // Builds a new FormattedString on every read: the name with a line break in medium
                // text, then the description in small text.
                return new FormattedString
                {
                    Spans =
                    {
                        new Span
                        {
                            Text = Name + "\n",
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                        },
                        new Span
                        {
                            Text = Description,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        }
                    }
                }; 
            }
        }

        public bool Equals(KeyTypeVm other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return other.Code == this.Code;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            // Requires an exact type match, so a derived type's instance never equals a KeyTypeVm.
            if (obj.GetType() != this.GetType())
                return false;

            return Equals((KeyTypeVm)obj);
        }

        public override int GetHashCode()
        {
            // Matches Equals, which compares only Code, so equal instances always hash alike.
            return Code.GetHashCode();
        }
    }
}
