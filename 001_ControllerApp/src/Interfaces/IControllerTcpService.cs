/*
 * Declares the asynchronous command set sent to a controller. Every command takes a
 * ControllerPacket and returns a Task that carries either a decoded result or nothing. Commands
 * that send data use ControllerPacket<T>, typed with the payload such as users, schedules,
 * settings or a bool flag, while most reads pass the untyped packet. Alongside the commands sit a
 * settable Timeout and two events, one for online messages and one for uploaded items. Members are
 * grouped into WiFi, network, controller, time, STA, AP, schedule, manual-control and 485
 * sections.
 */
using ControllerApp.Entities;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerSubModule.Device;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    public interface IControllerTcpService
    {
        /// <summary>
        /// A single settable TimeSpan held by the service, not a value passed with each call.
        /// </summary>
        TimeSpan Timeout { get; set; }
        /// <summary>
        /// Unlike Echo, which yields SystemInfoData, this one sends a byte-array packet and returns
        /// raw bytes.
        /// </summary>
        Task<byte[]> EncryptionEcho(ControllerPacket<byte[]> packet);
        Task<SystemInfoData> Echo(ControllerPacket packet);
        /// <summary>
        /// Returns the same SystemInfoData type as Echo.
        /// </summary>
        Task<SystemInfoData> Login(ControllerPacket packetInfo);
        Task<byte[]> GetMasterCard(ControllerPacket<byte[]> packetInfo);
        Task ToggleProtection(ControllerPacket<MasterCardProtection> packetInfo);
        Task OTAUpdate(ControllerPacket<OTAControllerData> packetInfo);
        Task ClearPassword(ControllerPacket packetInfo);
        /// <summary>
        /// Returns no data; OnlineMessageEventArg values reach callers only through
        /// MessageReceivedEvent, the one member typed for them.
        /// </summary>
        Task StartOnlineMessage(ControllerPacket<int> packet);
        /// <summary>
        /// withoutRequest defaults to false, so a plain call passes false and callers must set true
        /// explicitly.
        /// </summary>
        Task StopOnlineMessage(ControllerPacket packet, bool withoutRequest = false);

        /// <summary>
        /// Standard C# event: handlers attached after it is raised do not receive earlier messages.
        /// </summary>
        event EventHandler<OnlineMessageEventArg> MessageReceivedEvent;

        event EventHandler ItemUploaded;

        /// <summary>
        /// First of two overloads: this one takes a single byte array, the next a list of byte
        /// arrays in one packet.
        /// </summary>
        Task UploadEncryptionKeys(ControllerPacket<byte[]> packetInfo);
        Task UploadEncryptionKeys(ControllerPacket<IList<byte[]>> packetInfo);

        Task AddUser(ControllerPacket<ControllerUser> packetInfo);
        Task EditUser(ControllerPacket<ControllerUser> packetInfo);
        Task DeleteUser(ControllerPacket<int> packetInfo);
        Task SetBlockStatus(ControllerPacket<BlockState> packetInfo);
        /// <summary>
        /// The ControllerEventRequest payload carries the request parameters, and the events come
        /// back as an array.
        /// </summary>
        Task<ControllerEvent[]> GetLogs(ControllerPacket<ControllerEventRequest> packetInfo);
        /// <summary>
        /// Unlike most members, the CancellationToken here is required, so every caller decides how
        /// the pending call can be abandoned.
        /// </summary>
        Task<byte[]> GetCardNumber(ControllerPacket packetInfo, CancellationToken cancellationToken);
        Task WriteAllUsers(ControllerPacket<List<ControllerUser>> packetInfo);
        Task<bool> UserExist(ControllerPacket<int> packetInfo);
        /// <summary>
        /// Answers with a bool instead of a bare Task, as DeleteAllSchedules does.
        /// </summary>
        Task<bool> DeleteAllUsers(ControllerPacket packetInfo);

        /// <summary>
        /// The token defaults to default(CancellationToken), which can never be cancelled, so
        /// callers that omit it cannot abandon the call.
        /// </summary>
        Task<FullControllerResponse> GetFullSettings(ControllerPacket packet, CancellationToken token = default);

        #region WiFi settings

        Task<WifiNetwork[]> GetWiFiNetworks(ControllerPacket packet);

        #endregion

        #region Network Settings

        Task<NetworkSettings> GetNetworkSettings(ControllerPacket packet);
        Task SetNetworkSettings(ControllerPacket<NetworkSettings> packet);

        #endregion
        
        #region Controller Settings

        Task<ControllerSettings> GetControllerSettings(ControllerPacket packet);
        Task SetControllerSettings(ControllerPacket<ControllerSettings> packet);
        /// <summary>
        /// The LED colour, its level and the LED scheme.
        /// </summary>
        Task SetLedColors(ControllerPacket<(Xamarin.Forms.Color, int, LedForm)> packet);

        Task<MemoryInfo> GetMemoryInfo(ControllerPacket packetInfo);

        #endregion

        #region ControllerTime

        Task SetControllerTime(ControllerPacket<ControllerTime> packetInfo);
        Task<ControllerTime> GetControllerTime(ControllerPacket packetInfo);

        #endregion

        #region STA

        Task SetSsidSta(ControllerPacket<string> packetInfo);
        Task<string> GetSsidSta(ControllerPacket packetInfo);
        
        Task SetPasswordSta(ControllerPacket<string> packetInfo);
        Task<string> GetPasswordSta(ControllerPacket packetInfo);
        
        /// <summary>
        /// Its only input is a bool, so the SSID and password travel through the separate STA
        /// setters.
        /// </summary>
        Task ApplyWiFiSettings(ControllerPacket<bool> packet);

        #endregion
        
        #region AP

        Task<NetworkState> GetNetworkState(ControllerPacket packet);
        
        /// <summary>
        /// Returns a named tuple, so callers read ssid and password without a separate model type.
        /// </summary>
        Task<(string ssid, string password)> GetApSsidAndPass(ControllerPacket packet);
        
        /// <summary>
        /// Returns the same tuple shape as GetApSsidAndPass.
        /// </summary>
        Task<(string ssid, string password)> GeneratePassForAp(ControllerPacket packet);

        #endregion
        
        #region time schedules

        Task AddTimeSchedule(ControllerPacket<TimeSchedulePackage> packet);
        Task EditTimeSchedule(ControllerPacket<TimeSchedulePackage> packet);
        /// <summary>
        /// Deletion is keyed by a KeyAccessBindControlPoint, while add and edit take a
        /// TimeSchedulePackage.
        /// </summary>
        Task DeleteTimeSchedule(ControllerPacket<KeyAccessBindControlPoint> packet);
        Task WriteAllTimeSchedule(ControllerPacket<List<TimeSchedulePackage>> packetInfo);
        Task<bool> DeleteAllSchedules(ControllerPacket packetInfo);

        #endregion

        #region Manual Control

        Task<ManualControlInfoContainer> GetManualControlInfo(ControllerPacket packet);
        Task ManualControl(ControllerPacket<ManualControlAction> packet);

        #endregion
        
        #region 485
        
        Task Set485(ControllerPacket<bool> packetInfo);
        Task<bool> Get485(ControllerPacket packet);

        #endregion

        /// <summary>
        /// The ResetToFactoryAction payload chooses between resetting everything (1) and keeping
        /// network settings (0).
        /// </summary>
        Task ResetToFactory(ControllerPacket<ResetToFactoryAction> packetInfo);
        Task Restart(ControllerPacket packetInfo);
        Task SetAPB(ControllerPacket<AntipassbackOptions> packetInfo);
        
        Task ToggleWifiConnection(ControllerPacket<bool> packetInfo);
    }
}
