// Stand-in for the cloud web API (not served here): the service's state, kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using ControllerSubModule.Models;
using ControllerSubModule.Models.Evviren;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CloudApi
{
    public class CloudState
    {
        public int NextUserId { get; set; } = 1;
        public int NextRemoteId { get; set; } = 5001;
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<PendingCode> PendingCodes { get; set; } = new List<PendingCode>();
        /// <summary>Every e-mail the service "sent" (sign-up codes, password resets).</summary>
        public List<MailRecord> Mails { get; set; } = new List<MailRecord>();
        public List<FirmwareEntry> Firmware { get; set; } = new List<FirmwareEntry>();

        internal static readonly JsonSerializerSettings FileSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Formatting = Formatting.Indented
        };

        /// <summary>A new state has the stand-in's firmware catalogue: every controller model at version 2.0.</summary>
        public static CloudState CreateNew()
        {
            var state = new CloudState();
            foreach (var model in new[] { "LRM2CRS", "LR2CBS", "LRM2RS", "LRE2RS485" })
                state.Firmware.Add(new FirmwareEntry { Model = model, Version = "2.0", Description = model + " firmware 2.0" });
            return state;
        }

        public static CloudState Load(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return CreateNew();
            return JsonConvert.DeserializeObject<CloudState>(File.ReadAllText(path), FileSettings) ?? CreateNew();
        }

        public void Save(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(this, FileSettings));
            File.Move(tmp, path, true);
        }

        public CloudState Clone()
        {
            return JsonConvert.DeserializeObject<CloudState>(JsonConvert.SerializeObject(this, FileSettings), FileSettings);
        }

        public Account FindByEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return null;
            return Accounts.Find(a => string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }

    public class Account
    {
        public int UserId { get; set; }
        /// <summary>Sent as remote_id; the app keeps it as CloudId.</summary>
        public int RemoteId { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        /// <summary>Bearer token: made when the account is created, replaced by a password reset.</summary>
        public string Token { get; set; }
        /// <summary>The controller access key sent as data.key at sign-in.</summary>
        public uint AccessKey { get; set; }
        public string AccessKeyPassword { get; set; }
        public DateTime Created { get; set; }
        /// <summary>The counts the app sent with its last limits request.</summary>
        public LimitsRequest LastReportedUsage { get; set; }
        public List<ViKeyRecord> ViKeys { get; set; } = new List<ViKeyRecord>();
    }

    public class ViKeyRecord
    {
        public uint Value { get; set; }
        public string Password { get; set; }
        public DateTime Issued { get; set; }
        /// <summary>The controllers and schedules last uploaded for this key; null until the first upload.</summary>
        public List<ControlPointDto> ControlPoints { get; set; }
        public DateTime? ControlPointsUpdated { get; set; }
    }

    public class PendingCode
    {
        public string Email { get; set; }
        public string Code { get; set; }
        public DateTime Sent { get; set; }
    }

    public class MailRecord
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime Sent { get; set; }
    }

    public class FirmwareEntry
    {
        /// <summary>The model name the app sends (the DeviceType enum name, e.g. LRE2RS485).</summary>
        public string Model { get; set; }
        /// <summary>The newest version, a decimal such as "2.0" (the app parses it as one).</summary>
        public string Version { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
    }
}
