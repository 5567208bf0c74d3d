/*
 * Describes one controller as stored in the database: its name and location, relay and access
 * modes, network and WiFi settings, reader LED options, NTP and the Protocol485 link to a master
 * controller. Several fields start with defaults, so a new record gets port 2777 for both Port and
 * ConnectionPort, a monostable relay, LockMode and Buzzer on, and ColorLevel 80.
 */
using ControllerApp.Constants;
using ControllerApp.Models.Controller;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class ControlPoint
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        [Required] public string Name { get; set; }

        // Common settings

        public int? LocationId { get; set; }

        public WorkMode WorkModeCode { get; set; }
        public AccessMode AccessModeCode { get; set; }
        public RelayMode RelayModeCode { get; set; } = RelayMode.MonostableMode;
        public double? RelayImpulseTime { get; set; }
        public int? RelayDelayTime { get; set; }
        public bool LockMode { get; set; } = true;

        // Network

        public ConnectionMode ConnectionModeCode { get; set; }
        public string IpAddress { get; set; }
        public string NetworkMask { get; set; }
        public string GateIp { get; set; }
        public string Dns { get; set; }

        public int Port { get; set; } = 2777;
        
        //Conection
        public string ConnectionIp { get; set; }
        public string DirectIp { get; set; }
        public int ConnectionPort { get; set; } = 2777;


        // WiFi

        public bool IsCloud { get; set; }
        public int SerialNumber { get; set; }
        public string WifiSSID { get; set; }
        public string WifiPassword { get; set; }
        public string ApSSID { get; set; }
        public string ApPassword { get; set; }

        // Advanced settings

        public bool Buzzer { get; set; } = true;
        public bool DoorSensor { get; set; }
        public bool Tamper { get; set; }
        public bool DoorBreakAlarmOutControl { get; set; }
        public APBMode AntiPassBackMode { get; set; }
        public TimeSpan AntiPassBackTime { get; set; }
        public bool RevertedByteOrder { get; set; }
        public DeviceType Device { get; set; }
        public string DeviceVersion { get; set; }

        // NTP 

        public string NtpServer { get; set; }
        public short NtpInterval { get; set; }
        public bool UseNtp { get; set; }

        // Reader

        public bool EntryReader { get; set; }
        public double ColorLevel { get; set; } = 80;

        public string HexColor { get; set; }
        public LedForm LedForm { get; set; }

        //485

        public bool Protocol485 { get; set; }

        /// <summary>
        /// MasterControllerId, MasterController and ChildMasterControllers make ControlPoint refer
        /// to its own table. MasterControllerIp, MasterControllerPort and MasterSerialNumber are
        /// separate columns kept on this row beside the id.
        /// </summary>
        public int? MasterControllerId { get; set; }
        public string MasterControllerIp { get; set; }
        public int? MasterControllerPort { get; set; }

        public int? MasterSerialNumber { get; set; }

        // Navigation properties

        public virtual ControlPoint MasterController { get; set; }

        /// <summary>
        /// Rows that bind key-user access rights to this point together with a schedule.
        /// </summary>
        public virtual ICollection<KeyAccessBindControlPoint> KeyAccessBindings { get; set; }
        public virtual Location Location { get; set; }

        /// <summary>
        /// Not mapped to a column, so it exists only on the loaded object.
        /// </summary>
        [NotMapped] public KeyAccessSchedule KeyAccessSchedule { get; set; }
        public virtual ICollection<Report> Reports { get; set; }

        public virtual ICollection<ReportSettings> ReportSettings { get; set; }

        public virtual ICollection<ControlPoint> ChildMasterControllers { get; set; }

        /// <summary>
        /// Nulls the Location and MasterController references but keeps LocationId and
        /// MasterControllerId, so the links remain held by the ids alone.
        /// </summary>
        public void ClearNavigationProperties()
        {
            this.Location = null;
            this.MasterController = null;
        }

    }
}
