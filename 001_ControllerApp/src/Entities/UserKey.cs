/*
 * One key issued to a key user: its number slot, type, key bytes, raw value, issue date and text
 * forms.
 */
using ControllerApp.Constants;
using ControllerApp.Extensions;
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class UserKey
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        public KeyNumber Number { get; set; }
        public UserKeyType Type { get; set; }
        public byte[] Key { get; set; }
        public uint RawKey { get; set; }
        public int KeyUserId { get; set; }
        public DateTime DateIssued { get; set; }
        public string Representation { get; set; }
        public string AdditionalData { get; set; }
        public virtual KeyUser User { get; set; }

        /// <summary>
        /// Produces "Type;value". The value is Key.GetCardNumber() when Key has any bytes;
        /// otherwise it is Representation, so a null or empty Key prints the Type, a semicolon and
        /// Representation.
        /// </summary>
        public override string ToString()
        {
            return $"{Type};{(Key != null && Key.Any() ? Key.GetCardNumber().ToString() : Representation)}";
        }
    }
}
