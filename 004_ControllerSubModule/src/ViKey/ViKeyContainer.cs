/*
 * Describes one key record as plain settable properties: issue date, optional due date, nested
 * encryption keys and a list of controllers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ControllerSubModule.ViKey
{
    public class ViKeyContainer
    {
        public string KeyName { get; set; }

        public string ViKeyPassword { get; set; }

        public string CloudUrl { get; set; }

        /// <summary>
        /// Nullable, so a record may carry no due date, while DateIssued always holds a value.
        /// </summary>
        public DateTime? ValidDue { get; set; }

        public DateTime DateIssued { get; set; }

        public ViKeyEncryption EncryptionKeys { get; set; }

        public uint RawViKey { get; set; }

        public string ViKey { get; set; }

        public List<ViKeyController> ControlPoints { get; set; }

        public ViKeyContainer()
        {
            // Starts the list empty rather than null, so entries can be added at once.
            ControlPoints = new List<ViKeyController>();
        }
    }
}
