/*
 * Drives access controllers over TCP. Each public operation builds a command packet and places a
 * fixed byte layout in its data area, usually a 32-byte block. It sends the packet and accepts the
 * reply only when IsSuccess passes and, in most operations, when VerifyPacketCommand matches the
 * expected command; then it decodes fields at fixed offsets. Every call goes through the
 * overridden ExecuteSingleCommand, which lets only one operation at a time run per host, port and
 * recipient before handing over to the base class. Multi-byte integers are reversed on
 * little-endian hosts, so they travel most-significant byte first. Failures become exceptions
 * chosen from LastErrorCode by GetLastError.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ControllerApp.Entities;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerSubModule.Device;
using ControllerSubModule.Logger;
using Serilog;
using XamBasePacket.Extensions;
using Xamarin.Forms;
using ErrorResource = ControllerSubModule.Resources.ErrorResource;

namespace ControllerApp.Services.Controller
{
	/// <summary>
	/// Holds no connection of its own: the base class supplies ReadPacket, WritePacket,
	/// ReadWritePacket, ReadWritePacketWithAuth, LoginCommand, GetData, SetData and PacketSize, and
	/// the ITcpContext passed to each lambda carries the open TcpClient for one call.
	/// </summary>
	public class ControllerTcpService : BaseControllerService, IControllerTcpService
	{
		private bool _disposed;
		private readonly IAppSettingsService _appSettingsService;
		/// <summary>
		/// A new LingerOption(true, 5) is created on every read, so a socket closed after a
		/// fire-and-forget write may wait up to five seconds to send data still queued before the
		/// close completes.
		/// </summary>
		private static LingerOption DefaultLingerOption => new LingerOption(true, 5);
		/// <summary>
		/// One SemaphoreSlim(1, 1) per "host_port_recipient" key, created on first use in
		/// ExecuteSingleCommand and disposed only in Dispose; entries are never removed before
		/// that.
		/// </summary>
		private ConcurrentDictionary<string, SemaphoreSlim> SemaphoreSlims { get; } = new ConcurrentDictionary<string, SemaphoreSlim>();
		/// <summary>
		/// Marks controllers whose online-message loop should keep running, keyed like the
		/// semaphores. StartOnlineMessage adds the key and polls it on every pass;
		/// StopOnlineMessage removing it is what ends the loop.
		/// </summary>
		private readonly ConcurrentDictionary<string, ControllerPacket> _listeningControllers = new ConcurrentDictionary<string, ControllerPacket>();
		/// <summary>
		/// Sets the base Timeout to 10 seconds, which applies to every call that does not pass its
		/// own timeout.
		/// </summary>
		public ControllerTcpService(IAppSettingsService appSettingsService, ILogger logger) : base(logger)
		{
			_appSettingsService = appSettingsService;
			Timeout = TimeSpan.FromSeconds(10);
		}
		/// <summary>
		/// Explicit interface implementation that reads and writes base.Timeout directly, so
		/// changing it through IControllerTcpService changes the timeout for all later calls.
		/// </summary>
		TimeSpan IControllerTcpService.Timeout
		{
			get => base.Timeout;
			set => base.Timeout = value;
		}

		/// <summary>
		/// Raised from inside the online-message loop on a background path, with the packet's Data
		/// value and the events parsed from one reply; handlers run on the loop and delay the next
		/// poll.
		/// </summary>
		public event EventHandler<OnlineMessageEventArg> MessageReceivedEvent;
		/// <summary>
		/// Raised once per item written by the bulk uploads, with the uploaded user or schedule as
		/// sender and empty args, so a caller can count progress against the list length.
		/// </summary>
		public event EventHandler ItemUploaded;
		public Task SetAccessPointName(ControllerPacket<string> packetInfo)
		{
			return SetStringData(packetInfo, ControllerCommands.SET_AP_NAME);
		}

		/// <summary>
		/// Sends the caller's bytes with an ECHO command without logging in first and returns the
		/// reply's data area. Unlike Echo, it checks only IsSuccess, not the reply's command code.
		/// </summary>
		public async Task<byte[]> EncryptionEcho(ControllerPacket<byte[]> packet)
		{
			var response = await ExecuteSingleCommand(packet, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.ECHO, packet);
				SetData(ref packBytes, packet.Data, 0);
				return Task.FromResult(ReadWritePacket(context, packBytes));
			}, command: ControllerCommands.ECHO);

			if (IsSuccess(response))
				return GetData(response, 0, 0);

			throw GetLastError(ControllerCommands.ECHO);
		}

		/// <summary>
		/// Unauthenticated ECHO whose reply is decoded by GetSystemInfo; the reply must carry the
		/// ECHO command code or GetLastError(ECHO) is thrown.
		/// </summary>
		public async Task<SystemInfoData> Echo(ControllerPacket packet)
		{
			return await ExecuteSingleCommand(packet, context =>
			{
				var result = ReadWritePacket(context, BuildPacket(ControllerCommands.ECHO, packet));
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.ECHO))
				{
					return Task.FromResult(GetSystemInfo(result));
				}

				throw GetLastError(ControllerCommands.ECHO);
			}, command: ControllerCommands.ECHO);
		}

		/// <summary>
		/// Performs LoginCommand alone and decodes the same system-info layout as Echo from the
		/// login reply; a failed login goes through the LOGIN branch of GetLastError, which maps
		/// code 1 to a login-failed message.
		/// </summary>
		public Task<SystemInfoData> Login(ControllerPacket packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var result = LoginCommand(context);

				if (IsSuccess(result))
					return Task.FromResult(GetSystemInfo(result));

				throw GetLastError(ControllerCommands.LOGIN);
			}, command: ControllerCommands.LOGIN);
		}


		/// <summary>
		/// Decodes the system-info layout: byte 0 is the cloud flag, byte 1 is inverted into Dhcp
		/// (0 means DHCP on), bytes 2-5 hold the IP address, 6-9 the mask and 10-13 the gateway.
		/// Sender and recipient come from the packet header.
		/// </summary>
		private SystemInfoData GetSystemInfo(byte[] result)
		{
			var (sender, recipient) = GetSenderAndRecipient(result);
			// IPAddress takes the four bytes in network order as stored, so bytes C0 A8 01 0A give
			// 192.168.1.10.
			return new SystemInfoData
			{
				Sender = sender,
				Recipient = recipient,
				IsCloud = BitConverter.ToBoolean(GetData(result, 1, 0)),
				Dhcp = !BitConverter.ToBoolean(GetData(result, 1, 1)),
				Ip = new IPAddress(GetData(result, 4, 2)),
				Gate = new IPAddress(GetData(result, 4, 10)),
				Mask = new IPAddress(GetData(result, 4, 6)),
			};
		}

		/// <summary>
		/// Optional request bytes are placed in the data area only when non-empty; the reply's
		/// first 6 data bytes are returned as the card identifier.
		/// </summary>
		public Task<byte[]> GetMasterCard(ControllerPacket<byte[]> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.GET_MASTERCARD, packetInfo);
				if (packetInfo.Data != null && packetInfo.Data.Length > 0)
					SetData(ref packBytes, packetInfo.Data, 0);
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.GET_MASTERCARD))
				{
					return Task.FromResult(GetData(result, 6, 0));
				}

				throw GetLastError(ControllerCommands.GET_MASTERCARD);
			}, command: ControllerCommands.GET_MASTERCARD);
		}
		/// <summary>
		/// Builds a 32-byte block whose last byte, index 31, is the protection flag. A card is
		/// copied from the start only when it is non-null and has a non-zero byte; an all-zero or
		/// null card leaves zeros. A card longer than 32 bytes makes Array.Copy throw, and a
		/// 32-byte card has its last byte replaced by the flag.
		/// </summary>
		public Task ToggleProtection(ControllerPacket<MasterCardProtection> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.SET_MASTERCARD, packetInfo);
				var masterCard = new byte[32];
				if (packetInfo.Data.MasterCard != null)
				{
					if (packetInfo.Data.MasterCard.Any(x => x != 0))
						Array.Copy(packetInfo.Data.MasterCard, masterCard, packetInfo.Data.MasterCard.Length);
				}
				masterCard[31] = Convert.ToByte(packetInfo.Data.Enabled);
				SetData(ref packBytes, masterCard, 0);
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.SET_MASTERCARD))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.SET_MASTERCARD);
			}, command: ControllerCommands.SET_MASTERCARD);
		}

		public Task UploadEncryptionKeys(ControllerPacket<byte[]> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				if (UploadEncryptionKey(packetInfo, context, packetInfo.Data, packetInfo.EncryptionKeyIndex))
					return Task.FromResult(true);
				throw GetLastError(ControllerCommands.SET_ENCRYPT_KEY);

			}, command: ControllerCommands.SET_ENCRYPT_KEY);
		}

		/// <summary>
		/// Uploads each key in list order with indexes 0, 1, 2 and so on, all on one connection and
		/// under one semaphore hold. The first failure stops the loop, so keys after it are not
		/// sent.
		/// </summary>
		public Task UploadEncryptionKeys(ControllerPacket<IList<byte[]>> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var encryptionKeyIndex = 0;
				foreach (var packetData in packetInfo.Data)
				{
					if (!UploadEncryptionKey(packetInfo, context, packetData, encryptionKeyIndex))
						throw GetLastError(ControllerCommands.SET_ENCRYPT_KEY);
					encryptionKeyIndex++;
				}

				return Task.FromResult(true);
			}, command: ControllerCommands.SET_ENCRYPT_KEY);
		}

		/// <summary>
		/// Writes the index into the shared packetInfo before BuildPacket, so the caller's packet
		/// keeps the last index used. Exactly 32 bytes are copied from packetData, so a shorter key
		/// makes Array.Copy throw ArgumentException before anything is sent.
		/// </summary>
		private bool UploadEncryptionKey<T>(T packetInfo, ITcpContext context, byte[] packetData, int encryptionIndex) where T : ControllerPacket
		{
			packetInfo.EncryptionKeyIndex = encryptionIndex;
			var packBytes = BuildPacket(ControllerCommands.SET_ENCRYPT_KEY, packetInfo);
			var encryptionKeyBytes = new byte[32];
			Array.Copy(packetData, encryptionKeyBytes, encryptionKeyBytes.Length);
			SetData(ref packBytes, encryptionKeyBytes, 0);
			var result = ReadWritePacketWithAuth(context, packBytes);

			if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.SET_ENCRYPT_KEY))
			{
				return true;
			}

			throw GetLastError(ControllerCommands.SET_ENCRYPT_KEY);
		}

		/// <summary>
		/// Data block: bytes 0-3 hold an IPv4 update server (left zero when the string is empty or
		/// parses to a 16-byte IPv6 address), bytes from 4 hold the interval, and byte 8 holds the
		/// action. IPAddress.Parse throws on malformed text before anything is sent.
		/// </summary>
		public Task OTAUpdate(ControllerPacket<OTAControllerData> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, async context =>
			{
				var packetBytes = BuildPacket(ControllerCommands.OTA_UPDATE, packetInfo);
				var otaBytes = new byte[32];
				if (!string.IsNullOrEmpty(packetInfo.Data.IpAddress))
				{
					var parsedIp = IPAddress.Parse(packetInfo.Data.IpAddress).GetAddressBytes();
					if (parsedIp.Length == 4)
						Array.Copy(parsedIp, 0, otaBytes, 0, parsedIp.Length);
				}
				// BitConverter picks the width from the type of IntervalInSeconds, and
				// interval.Length is used for the copy, so the field grows with that type; for a
				// 4-byte value, 3600 becomes 00 00 0E 10 at bytes 4-7.
				var interval = BitConverter.GetBytes(packetInfo.Data.IntervalInSeconds);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(interval);
				Array.Copy(interval, 0, otaBytes, 4, interval.Length);
				otaBytes[8] = (byte)packetInfo.Data.Action;
				SetData(ref packetBytes, otaBytes, 0);
				// An immediate update is written after a login and no reply is read, because the
				// call returns after a 250 ms pause that gives the write time to leave; other
				// actions wait for an OTA_UPDATE reply.
				if (packetInfo.Data.Action == OTAAction.UpdateImmediately)
				{
					WritePacketWithAuth(context, packetBytes);
					await Task.Delay(250);
					return Task.FromResult(true);
				}

				var result = ReadWritePacketWithAuth(context, packetBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.OTA_UPDATE))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.OTA_UPDATE);
			}, command: ControllerCommands.OTA_UPDATE);
		}

		/// <summary>
		/// Writes RESTORE_PASSWORD without logging in and without reading a reply; the 100 ms pause
		/// gives the packet time to go out before the base class ends the call.
		/// </summary>
		public Task ClearPassword(ControllerPacket packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, async context =>
			{
				WritePacket(context, BuildPacket(ControllerCommands.RESTORE_PASSWORD, packetInfo));
				await Task.Delay(100);
				return Task.FromResult(true);
			}, command: ControllerCommands.RESTORE_PASSWORD, noDelay: true);
		}

		/// <summary>
		/// Key format shared with the semaphore keys in ExecuteSingleCommand, so a listener and
		/// ordinary commands for the same controller contend for the same semaphore.
		/// </summary>
		private string GetUniqueHostName(ControllerPacket packet) => $"{packet.HostName}_{packet.Port}_{packet.Recipient}";

		/// <summary>
		/// Returns at once if this controller already has a listener. Otherwise it switches online
		/// messages on with data byte 1 and then loops under the semaphore, with a 15-minute
		/// timeout, until StopOnlineMessage removes the key or an unexpected reply arrives. Other
		/// commands to the same controller wait until the loop ends.
		/// </summary>
		public async Task StartOnlineMessage(ControllerPacket<int> packet)
		{
			if (!_listeningControllers.TryAdd(GetUniqueHostName(packet), packet))
				return;

			// The finally removes the entry only when both key and stored packet match, so after a
			// Stop and a new Start for the same controller, the older call does not remove the
			// newer listener's entry.
			try
			{
			await ExecuteSingleCommand(packet, async context =>
			{
				var packetBytes = BuildPacket(ControllerCommands.ONLINE_MESSAGE, packet);
				var data = new byte[1];
				data[0] = 0x01;
				SetData(ref packetBytes, data, 0);

				var result = ReadWritePacketWithAuth(context, packetBytes);

				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.ONLINE_MESSAGE))
				{
					byte[] localPacket = null;
					// Reads a packet that is already buffered after the acknowledgement, if there
					// is one, so events sent together with it are reported on the first pass.
					if (context.TcpClient.Connected &&
						context.TcpClient.Client.Available >= PacketSize)
					{
						localPacket = GetData(ReadPacket(context), 0, 0);
					}

					var noAnswerCounter = 0;
					// Each pass reports the pending events, reads at most one more packet if a
					// full PacketSize is buffered, then sleeps 250 ms. The loop is polled rather
					// than blocking so that removal of the key is noticed within about a quarter
					// second.
					while (_listeningControllers.ContainsKey(GetUniqueHostName(packet)))
					{
						if (localPacket != null)
						{
							var parsedEvents = ParseEvents(localPacket);
							if (parsedEvents != null)
								MessageReceivedEvent?.Invoke(this, new OnlineMessageEventArg(packet.Data, parsedEvents));
						}

						// An ONLINE_MESSAGE reply becomes the next batch of events, an ECHO reply
						// (the answer to the keep-alive) clears the batch, and a failed reply or
						// any other command ends the loop.
						if (context.TcpClient.Connected &&
							context.TcpClient.Client.Available >= PacketSize)
						{
							var localePacket = ReadPacket(context);
							if (!IsSuccess(localePacket))
								break;
							if (VerifyPacketCommand(localePacket, ControllerCommands.ONLINE_MESSAGE))
								localPacket = GetData(localePacket, 0, 0);
							else if (VerifyPacketCommand(localePacket, ControllerCommands.ECHO))
								localPacket = null;
							else
								break;
						}
						else
							localPacket = null;

						await Task.Delay(250);
						// The counter counts loop passes, not missing answers: every 40 passes,
						// about 10 seconds at 250 ms each, an ECHO is written without waiting for
						// its reply, and that reply is consumed by the branch above.
						if (++noAnswerCounter == 40)
						{
							noAnswerCounter = 0;
							WritePacket(context, BuildPacket(ControllerCommands.ECHO, packet));
						}
					}

					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.ONLINE_MESSAGE);
			}, TimeSpan.FromMinutes(15), command: ControllerCommands.ONLINE_MESSAGE);
			}
			finally
			{
				((ICollection<KeyValuePair<string, ControllerPacket>>)_listeningControllers).Remove(
					new KeyValuePair<string, ControllerPacket>(GetUniqueHostName(packet), packet));
			}
		}

		/// <summary>
		/// Removing the key is what stops a running StartOnlineMessage loop. If no listener was
		/// registered, nothing is sent. With withoutRequest set, only the local loop stops.
		/// Otherwise the switch-off command (data byte 0) waits on the same semaphore, so it goes
		/// out only after the loop has left it.
		/// </summary>
		public Task StopOnlineMessage(ControllerPacket packet, bool withoutRequest = false)
		{
			if (!_listeningControllers.TryRemove(GetUniqueHostName(packet), out _))
				return Task.CompletedTask;
			if (withoutRequest)
				return Task.CompletedTask;
			return ExecuteSingleCommand(packet, context =>
			{
				var packetBytes = BuildPacket(ControllerCommands.ONLINE_MESSAGE, packet);
				var data = new byte[1];
				data[0] = 0x00;
				SetData(ref packetBytes, data, 0);

				var result = ReadWritePacketWithAuth(context, packetBytes);

				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.ONLINE_MESSAGE))
					return Task.FromResult(true);

				throw GetLastError(ControllerCommands.ONLINE_MESSAGE);
			}, command: ControllerCommands.ONLINE_MESSAGE);
		}

		/// <summary>
		/// The request block carries the optional start time at bytes 0-3 and the end time at bytes
		/// 4-7 as UTC Unix seconds; a missing bound stays zero. The cast to int limits dates to the
		/// 32-bit range.
		/// </summary>
		public Task<ControllerEvent[]> GetLogs(ControllerPacket<ControllerEventRequest> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, async context =>
			{
				var packetBytes = BuildPacket(ControllerCommands.GET_LOGS, packetInfo);
				var data = new byte[32];
				if (packetInfo.Data.DateFrom != null)
				{
					// Example: 2000-01-01T00:00:00Z is 946684800 seconds, 0x386D4380, sent as 38
					// 6D 43 80.
					var intArray = BitConverter.GetBytes((int)packetInfo.Data.DateFrom.Value.ToUniversalTime().ToUnixTimeSeconds());
					if (BitConverter.IsLittleEndian)
						Array.Reverse(intArray);
					Array.Copy(intArray, 0, data, 0, 4);
				}
				if (packetInfo.Data.DateTo != null)
				{
					var intArray = BitConverter.GetBytes((int)packetInfo.Data.DateTo.Value.ToUniversalTime().ToUnixTimeSeconds());
					if (BitConverter.IsLittleEndian)
						Array.Reverse(intArray);
					Array.Copy(intArray, 0, data, 4, 4);
				}

				SetData(ref packetBytes, data, 0);
				var result = ReadWritePacketWithAuth(context, packetBytes);

				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.GET_LOGS))
				{
					var eventList = new List<ControllerEvent>();
					var localePacket = GetData(result, 0, 0);
					// The controller streams its log as a run of GET_LOGS packets. Reading stops
					// at a data area of all zeros, at a failed read or at a packet with another
					// command, and events gathered so far are still returned. An all-zero first
					// reply yields an empty array.
					while (localePacket.Any(x => x != 0))
					{
						eventList.AddRange(ParseEvents(localePacket));

						// A 15 ms pause separates the reads of the log stream.
						await Task.Delay(TimeSpan.FromMilliseconds(15));
						localePacket = ReadPacket(context);
						if (!IsSuccess(localePacket) || !VerifyPacketCommand(localePacket, ControllerCommands.GET_LOGS))
							break;
						localePacket = GetData(localePacket, 0, 0);
					}

					return eventList.ToArray();
				}

				throw GetLastError(ControllerCommands.GET_LOGS);
			}, command: ControllerCommands.GET_LOGS);
		}

		/// <summary>
		/// Splits the data area with Split(8) and decodes each non-empty chunk into a time, an
		/// event type and a source, all big-endian. The GetData offsets used here are relative to
		/// the chunk as that helper defines them.
		/// </summary>
		private ControllerEvent[] ParseEvents(byte[] packet)
		{
			var result = new List<ControllerEvent>();
			foreach (var item in packet.Split(8))
			{
				var arr = item as byte[] ?? item.ToArray();
				// Unused slots in a reply are zero-filled, so all-zero chunks are skipped rather
				// than turned into events at the Unix epoch.
				if (arr.All(x => x == 0))
					continue;
				var controllerEvent = new ControllerEvent();

				{
					// Event time is a signed 32-bit count of Unix seconds converted to the
					// device's local offset.
					var value = GetData(arr, 4, -15);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(value);
					controllerEvent.EventTime = DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToInt32(value, 0)).ToLocalTime();
				}

				{
					var value = GetData(arr, 2, -11);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(value);
					controllerEvent.Event = (ControllerEventType)BitConverter.ToInt16(value, 0);
				}

				{
					var value = GetData(arr, 2, -9);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(value);
					controllerEvent.EventSource = BitConverter.ToInt16(value, 0);
				}

				result.Add(controllerEvent);
			}

			return result.ToArray();
		}

		public Task AddUser(ControllerPacket<ControllerUser> packetInfo)
		{
			return AddEditUser(packetInfo, ControllerCommands.ADD_USER);
		}

		public Task EditUser(ControllerPacket<ControllerUser> packetInfo)
		{
			return AddEditUser(packetInfo, ControllerCommands.EDIT_USER);
		}

		/// <summary>
		/// Shared by AddUser and EditUser: the same TransformUser block is sent and only the
		/// command differs, so both need the reply to carry that same command.
		/// </summary>
		private Task AddEditUser(ControllerPacket<ControllerUser> packetInfo, ControllerCommands command)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packBytes = BuildPacket(command, packetInfo);
				SetData(ref packBytes, TransformUser(packetInfo.Data), 0);
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, command))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(command);
			}, command: command);
		}

		/// <summary>
		/// Block: bytes 0-1 hold the user id as a 16-bit value and byte 2 holds the active flag.
		/// </summary>
		public Task SetBlockStatus(ControllerPacket<BlockState> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.BLOCK_USER, packetInfo);
				var blockData = new byte[32];
				// The cast keeps only the low 16 bits: 40000 becomes 0x9C40 and is sent as 9C 40;
				// larger ids wrap.
				var blockUser = BitConverter.GetBytes((short)packetInfo.Data.UserId);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(blockUser);
				Array.Copy(blockUser, 0, blockData, 0, 2);
				blockData[2] = Convert.ToByte(packetInfo.Data.IsActive);
				SetData(ref packBytes, blockData, 0);
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.BLOCK_USER))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.BLOCK_USER);
			}, command: ControllerCommands.BLOCK_USER);
		}

		/// <summary>
		/// Sends the user index as 16 bits at bytes 0-1 of an otherwise zero block and requires a
		/// DEL_USER reply.
		/// </summary>
		public Task DeleteUser(ControllerPacket<int> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.DEL_USER, packetInfo);
				var index = new byte[32];
				var indexBytes = BitConverter.GetBytes((short)packetInfo.Data);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(indexBytes);
				Array.Copy(indexBytes, 0, index, 0, 2);
				SetData(ref packBytes, index, 0);
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.DEL_USER))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.DEL_USER);
			}, command: ControllerCommands.DEL_USER);
		}

		/// <summary>
		/// Returns the 6-byte card number. The 15-second timeout and the token also cover the wait
		/// for the semaphore, and a cancelled wait surfaces as ControllerException with code -1001.
		/// Card read codes 1, 2 and 3 are mapped in GetLastError.
		/// </summary>
		public Task<byte[]> GetCardNumber(ControllerPacket packetInfo, CancellationToken cancellationToken)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var result = ReadWritePacketWithAuth(context, BuildPacket(ControllerCommands.GET_CARD_NUMBER, packetInfo));
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.GET_CARD_NUMBER))
				{
					return Task.FromResult(GetData(result, 6, 0));
				}

				throw GetLastError(ControllerCommands.GET_CARD_NUMBER);
			},
				TimeSpan.FromSeconds(15),
				command: ControllerCommands.GET_CARD_NUMBER,
				cancellationToken: cancellationToken);
		}

		/// <summary>
		/// Streams one WRITE_ALL_USER packet per user without waiting for a reply after each one,
		/// then reads a single final reply for the whole batch. The count is also passed as
		/// packetTransferLength to the base class.
		/// </summary>
		public Task WriteAllUsers(ControllerPacket<List<ControllerUser>> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, async context =>
			{
				// Sizes the context buffer for the whole batch, PacketSize bytes per user, so 100
				// users need 100 × PacketSize bytes.
				context.BufferSize = packetInfo.Data.Count * PacketSize;
				context.IsBuffered = true;
				LogCommandExecution("Writed started", packetInfo);
				foreach (var controllerUser in packetInfo.Data)
				{
					var stopwatch = Stopwatch.StartNew();
					var packBytes = BuildPacket(ControllerCommands.WRITE_ALL_USER, packetInfo);
					SetData(ref packBytes, TransformUser(controllerUser), 0);
					// Before each write, any reply the controller has already sent is read as a
					// pacing request and waited out; a failure reply here aborts the batch with
					// the WRITE_ALL_USER error.
					await PacketTransferErrorListen(context, ControllerCommands.WRITE_ALL_USER);
					WritePacket(context, packBytes);
					// The 70 ms pause applies only on RS-485 links and spaces out consecutive
					// writes.
					if (packetInfo.Protocol485)
					{
						await Task.Delay(70);
					}
					ItemUploaded?.Invoke(controllerUser, EventArgs.Empty);
					stopwatch.Stop();

					LogCommandExecution($"User writted: {stopwatch.ElapsedMilliseconds} ms INDEX:{controllerUser.Id}", packetInfo);
				}

				// One reply confirms the whole upload; error code 1 maps to the key-users sync
				// message in GetLastError.
				var result = ReadPacket(context);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.WRITE_ALL_USER))
				{
					return true;
				}

				throw GetLastError(ControllerCommands.WRITE_ALL_USER);
			}, packetTransferLength: packetInfo.Data.Count, command: ControllerCommands.WRITE_ALL_USER, packetTransfer: true, noDelay: true);
		}

		/// <summary>
		/// Returns false, without throwing, when the reply fails IsSuccess or carries another
		/// command, so a missing user and an error reply look the same to the caller.
		/// </summary>
		public Task<bool> UserExist(ControllerPacket<int> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.USER_EXIST, packetInfo);
				var index = new byte[32];
				var indexBytes = BitConverter.GetBytes((short)packetInfo.Data);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(indexBytes);
				Array.Copy(indexBytes, 0, index, 0, 2);
				SetData(ref packBytes, index, 0);
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.USER_EXIST))
				{
					return Task.FromResult(true);
				}

				return Task.FromResult(false);
			}, command: ControllerCommands.USER_EXIST);
		}

		/// <summary>
		/// User block layout: bytes 0-1 hold the id, byte 2 active, byte 3 anti-passback, bytes 4-5
		/// the schedule id, byte 6 the last event, keys at 7, 13 and 19, and the expiry as UTC Unix
		/// seconds at 25-28.
		/// </summary>
		private byte[] TransformUser(ControllerUser user)
		{
			Logger.MethodStarted(nameof(TransformUser));
			var packetBytes = new byte[32];
			var idArray = BitConverter.GetBytes((short)user.Id);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(idArray);
			Array.Copy(idArray, 0, packetBytes, 0, 2);
			packetBytes[2] = Convert.ToByte(user.IsActive);
			packetBytes[3] = Convert.ToByte(user.ParticipateInAntiPassBack);
			var scheduleArray = BitConverter.GetBytes((short) user.ScheduleId);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(scheduleArray);
			Array.Copy(scheduleArray, 0, packetBytes, 4, 2);
			packetBytes[6] = Convert.ToByte(user.LastEvent);
			// Key slots start 6 bytes apart and each key is copied at its full length, so a key
			// longer than 6 bytes runs into the next slot and is partly overwritten by the later
			// key; a key that runs past byte 31 makes Array.Copy throw.
			if (user.Key1 != null && user.Key1.Any())
			{
				Logger.LogEvent("TransformUser Key 1");
				Array.Copy(user.Key1, 0, packetBytes, 7, user.Key1.Length);
			}
			if (user.Key2 != null && user.Key2.Any())
			{
				Logger.LogEvent("TransformUser Key 2");
				Array.Copy(user.Key2, 0, packetBytes, 13, user.Key2.Length);
			}
			if (user.Key3 != null && user.Key3.Any())
			{
				Logger.LogEvent("TransformUser Key 3");
				Array.Copy(user.Key3, 0, packetBytes, 19, user.Key3.Length);
			}
			// With no expiry date, bytes 25-28 stay zero.
			if (user.CardExpirationDate != null)
			{
				var expirationDate = BitConverter.GetBytes((int)user.CardExpirationDate.Value.ToUniversalTime().ToUnixTimeSeconds());
				if (BitConverter.IsLittleEndian)
					Array.Reverse(expirationDate);
				Array.Copy(expirationDate, 0, packetBytes, 25, 4);
			}
			Logger.MethodEnded(nameof(TransformUser));
			return packetBytes;
		}
		public Task<bool> DeleteAllUsers(ControllerPacket packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.DELETE_ALL_USERS, packetInfo);
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.DELETE_ALL_USERS))
					return Task.FromResult(true);
				throw GetLastError(ControllerCommands.DELETE_ALL_USERS);
			}, command: ControllerCommands.DELETE_ALL_USERS);
		}

		public Task<(string, string)> GeneratePassForAp(ControllerPacket packet)
		{
			return GetSsidAndPass(packet, ControllerCommands.SET_AP_PASSWORD);
		}

		public Task<(string, string)> GetApSsidAndPass(ControllerPacket packet)
		{
			return GetSsidAndPass(packet, ControllerCommands.GET_AP_SSID_PASSWORD);
		}

		/// <summary>
		/// Used for both reading the access-point credentials and generating a new password: both
		/// replies carry a 15-byte SSID at offset 0 and a 16-byte password at offset 16, each
		/// padded with NULs.
		/// </summary>
		private Task<(string, string)> GetSsidAndPass(ControllerPacket packet, ControllerCommands command)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				var result = ReadWritePacketWithAuth(context, BuildPacket(command, packet));
				if (IsSuccess(result) && VerifyPacketCommand(result, command))
				{
					// TrimEnd removes only trailing NULs, so "Gate\0\0\0" becomes "Gate" while
					// bytes after an embedded NUL stay in the string.
					var ssid = Encoding.Default.GetString(GetData(result, 15, 0)).TrimEnd('\0');
					var pass = Encoding.Default.GetString(GetData(result, 16, 16)).TrimEnd('\0');

					return Task.FromResult((ssid, pass));
				}

				throw GetLastError(command);
			}, command: command);
		}
		public Task SetSsidSta(ControllerPacket<string> packetInfo)
		{
			return SetStringData(packetInfo, ControllerCommands.SET_SSID);
		}
		public Task<string> GetSsidSta(ControllerPacket packetInfo)
		{
			return GetStringData(packetInfo, ControllerCommands.GET_SSID);
		}
		public Task SetPasswordSta(ControllerPacket<string> packetInfo)
		{
			return SetStringData(packetInfo, ControllerCommands.SET_PASS);
		}
		public Task<string> GetPasswordSta(ControllerPacket packetInfo)
		{
			return GetStringData(packetInfo, ControllerCommands.GET_PASS);
		}

		/// <summary>
		/// Login, then a one-byte switch value with no reply read; the 200 ms pause and the linger
		/// option give the packet time to leave before the connection closes.
		/// </summary>
		public Task ApplyWiFiSettings(ControllerPacket<bool> packet)
		{
			return ExecuteSingleCommand(packet, async context =>
			{
				var packetBytes = BuildPacket(ControllerCommands.WIFI_SWITCH, packet);
				var wifiData = new byte[1];
				wifiData[0] = Convert.ToByte(packet.Data);
				SetData(ref packetBytes, wifiData, 0);
				WritePacketWithAuth(context, packetBytes);
				await Task.Delay(200);
				return Task.FromResult(true);
			}, command: ControllerCommands.WIFI_SWITCH,
				noDelay: true,
				lingerOption: DefaultLingerOption
				);
		}

		/// <summary>
		/// The first data byte is cast directly to NetworkState, so a value the enum does not
		/// define passes through as a number.
		/// </summary>
		public Task<NetworkState> GetNetworkState(ControllerPacket packet)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				var result = ReadWritePacketWithAuth(context, BuildPacket(ControllerCommands.GET_NET_STATE, packet));
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.GET_NET_STATE))
				{
					return Task.FromResult((NetworkState)GetData(result, 1, 0).First());
				}

				throw GetLastError(ControllerCommands.GET_NET_STATE);
			}, command: ControllerCommands.GET_NET_STATE);
		}

		/// <summary>
		/// Block: byte 0 is the GMT offset, bytes 1-4 the UTC Unix time, byte 5 the sync interval
		/// as a signed byte, and from byte 6 the NTP host with a trailing NUL.
		/// </summary>
		public Task SetControllerTime(ControllerPacket<ControllerTime> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packetBytes = BuildPacket(ControllerCommands.SET_TIME, packetInfo);
				var timeData = new byte[32];
				timeData[0] = (byte)packetInfo.Data.Gmt;
				var timeArray = BitConverter.GetBytes((int)packetInfo.Data.Time.ToUniversalTime().ToUnixTimeSeconds());
				if (BitConverter.IsLittleEndian)
					Array.Reverse(timeArray);
				Array.Copy(timeArray, 0, timeData, 1, timeArray.Length);
				// Going through sbyte keeps negative intervals as two's complement, so -3 is
				// stored as 0xFD.
				sbyte interval = (sbyte)packetInfo.Data.Interval;
				timeData[5] = (byte)interval;
				if (!string.IsNullOrEmpty(packetInfo.Data.NtpAddress))
				{
					byte[] ntpBytes = Encoding.Default.GetBytes(packetInfo.Data.NtpAddress + "\0");
					// The limit of 25 bytes includes the added NUL, so hosts of up to 24 encoded
					// bytes fit; a longer host is left out silently and the field stays zero.
					if (ntpBytes.Length <= 25)
						Array.Copy(ntpBytes, 0, timeData, 6, ntpBytes.Length);
				}

				SetData(ref packetBytes, timeData, 0);
				var result = ReadWritePacketWithAuth(context, packetBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.SET_TIME))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.SET_TIME);
			}, command: ControllerCommands.SET_TIME);
		}
		/// <summary>
		/// Reads back the SET_TIME layout: a signed GMT byte, big-endian Unix seconds at 1-4 shown
		/// in local time, the interval byte at 5 and the NUL-trimmed NTP host from 25 bytes at 6.
		/// </summary>
		public Task<ControllerTime> GetControllerTime(ControllerPacket packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				ControllerTime controllerTime = new ControllerTime();
				var result = ReadWritePacketWithAuth(context, BuildPacket(ControllerCommands.GET_TIME, packetInfo));
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.GET_TIME))
				{
					controllerTime.Gmt = (sbyte)GetData(result, 1, 0).First();
					var tArray = GetData(result, 4, 1);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(tArray);
					var intervalBytes = GetData(result, 1, 5).First();
					controllerTime.Interval = intervalBytes;
					var ntpBytes = GetData(result, 25, 6);
					string ntpServer = System.Text.Encoding.Default.GetString(ntpBytes).TrimEnd('\0');
					controllerTime.NtpAddress = ntpServer;
					var controllerDateInt = BitConverter.ToInt32(tArray, 0);
					controllerTime.Time = DateTimeOffset.FromUnixTimeSeconds(controllerDateInt).ToLocalTime();
					return Task.FromResult(controllerTime);
				}

				throw GetLastError(ControllerCommands.GET_TIME);
			}, command: ControllerCommands.GET_TIME);
		}

		/// <summary>
		/// Xamarin.Forms Color channels are doubles from 0 to 1, scaled to bytes: 0.5 gives 127.5,
		/// truncated to 127. Bytes 3 and 4 carry the level and the LED form.
		/// </summary>
		public Task SetLedColors(ControllerPacket<(Color, int, LedForm)> packet)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				var packetBytes = BuildPacket(ControllerCommands.SET_LED_COLORS, packet);
				var colorData = new byte[32];
				colorData[0] = (byte)(packet.Data.Item1.R * 255);
				colorData[1] = (byte)(packet.Data.Item1.G * 255);
				colorData[2] = (byte)(packet.Data.Item1.B * 255);
				colorData[3] = (byte)packet.Data.Item2;
				colorData[4] = (byte)packet.Data.Item3;
				SetData(ref packetBytes, colorData, 0);
				var result = ReadWritePacketWithAuth(context, packetBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.SET_LED_COLORS))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.SET_LED_COLORS);
			}, command: ControllerCommands.SET_LED_COLORS);
		}

		public Task<MemoryInfo> GetMemoryInfo(ControllerPacket packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var result = ReadWritePacketWithAuth(context, BuildPacket(ControllerCommands.GET_MEM_INFO, packetInfo));
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.GET_MEM_INFO))
				{
					return Task.FromResult(GetMemoryInfo(result));
				}

				throw GetLastError(ControllerCommands.GET_MEM_INFO);
			}, command: ControllerCommands.GET_MEM_INFO);
		}

		/// <summary>
		/// Settings block: bytes 0-2 hold the mode codes, 3 the lock mode, 4 the relay delay, 5-6
		/// the impulse time, 7-11 sensor flags, 12-14 RGB, 15-16 level and form, and 17-19
		/// security, anti-passback and byte order. GetControllerSettings reads the same offsets
		/// back.
		/// </summary>
		public Task SetControllerSettings(ControllerPacket<ControllerSettings> packet)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.SET_SETTINGS, packet);
				var data = new byte[32];
				data[0] = (byte)packet.Data.WorkModeCode;
				data[1] = (byte)packet.Data.AccessModeCode;
				data[2] = (byte)packet.Data.RelayModeCode;
				data[3] = Convert.ToByte(packet.Data.LockMode);
				data[4] = (byte)packet.Data.RelayDelayTime;
				var impTime = BitConverter.GetBytes((short)packet.Data.RelayImpulseTime);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(impTime);
				Array.Copy(impTime, 0, data, 5, 2);
				data[7] = Convert.ToByte(packet.Data.DoorSensor);
				data[8] = Convert.ToByte(packet.Data.Tamper);
				data[9] = Convert.ToByte(packet.Data.Buzzer);
				data[10] = Convert.ToByte(packet.Data.EntryReader);
				data[11] = Convert.ToByte(packet.Data.DoorBreakAlarm);
				data[12] = (byte)(packet.Data.Color.R * 255);
				data[13] = (byte)(packet.Data.Color.G * 255);
				data[14] = (byte)(packet.Data.Color.B * 255);
				data[15] = (byte)packet.Data.ColorLevel;
				data[16] = (byte)packet.Data.LedForm;
				data[17] = Convert.ToByte(packet.Data.SecurityMode);
				data[18] = Convert.ToByte(packet.Data.Antipassback);
				data[19] = Convert.ToByte(packet.Data.RevertedByteOrder);

				SetData(ref packBytes, data, 0);

				var result = ReadWritePacketWithAuth(context, packBytes);

				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.SET_SETTINGS))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.SET_SETTINGS);
			}, command: ControllerCommands.SET_SETTINGS);
		}
		public Task<ControllerSettings> GetControllerSettings(ControllerPacket packet)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				var result = ReadWritePacketWithAuth(context, BuildPacket(ControllerCommands.GET_SETTINGS, packet));
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.GET_SETTINGS))
				{
					var data = GetData(result);
					return Task.FromResult(GetControllerSettings(data));
				}

				throw GetLastError(ControllerCommands.GET_SETTINGS);
			}, command: ControllerCommands.GET_SETTINGS);
		}

		/// <summary>
		/// The scan request gets a WIFI_LIST reply whose first two bytes give the network count,
		/// followed by one packet per network. A network packet that fails IsSuccess or is not
		/// WIFI_LIST leaves its slot null, and the loop moves on to the next network.
		/// </summary>
		public Task<WifiNetwork[]> GetWiFiNetworks(ControllerPacket packetInfo)
		{
			WifiNetwork[] networks = null;
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.WIFI_SCAN, packetInfo);
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.WIFI_LIST))
				{
					var countData = GetData(result, 2, 0);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(countData);
					var count = BitConverter.ToInt16(countData, 0);

					networks = new WifiNetwork[count];

					// Network packets are read one after another with no pause.
					for (var i = 0; i < count; i++)
					{
						var wifiData = ReadPacket(context);
						if (IsSuccess(wifiData) && VerifyPacketCommand(wifiData, ControllerCommands.WIFI_LIST))
						{
							var nameByteData = GetData(wifiData, 30, 0);
							// Takes a 30-byte name and strips trailing NULs, then CR, then LF, in
							// that order.
							var name = Encoding.Default.GetString(nameByteData)?.TrimEnd('\0')?.TrimEnd('\r')?.TrimEnd('\n');
							// Bytes 45 and 46 are read from the raw packet, not through GetData. A
							// security code of 7 means open and anything else is treated as WPA;
							// the signal is a signed strength scaled to 10 steps by
							// TcpHelper.CalculateSignalLevel.
							var wiFiSecurity = (sbyte)wifiData[45] == 7 ? WiFiSecurity.Open : WiFiSecurity.WPA;
							var signal = (sbyte)wifiData[46];

							networks[i] = new WifiNetwork
							{
								SSID = name,
								Signal = TcpHelper.CalculateSignalLevel(signal, 10),
								Security = wiFiSecurity,
								Password = wiFiSecurity != WiFiSecurity.Open
							};
						}
					}

					return Task.FromResult(networks);
				}

				throw GetLastError(ControllerCommands.WIFI_SCAN);
			}, command: ControllerCommands.WIFI_SCAN);
		}

		public Task<NetworkSettings> GetNetworkSettings(ControllerPacket packet)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				var result = ReadWritePacketWithAuth(context, BuildPacket(ControllerCommands.GET_CIP, packet));
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.GET_CIP))
				{
					return Task.FromResult(GetNetworkSettings(result));
				}

				throw GetLastError(ControllerCommands.GET_CIP);
			}, command: ControllerCommands.GET_CIP);
		}

		/// <summary>
		/// Block: byte 0 is cloud, then IPv4 address, mask, gateway and DNS at 1, 5, 9 and 13,
		/// flags at 17-19, port at 20-21, cloud port at 22-23, cloud id at 24-27 and cloud IP at
		/// 28-31. Empty strings and IPv6 values leave their fields zero; malformed text makes
		/// IPAddress.Parse throw.
		/// </summary>
		public Task SetNetworkSettings(ControllerPacket<NetworkSettings> packet)
		{
			return ExecuteSingleCommand(packet, context =>
				{
					var packetBytes = BuildPacket(ControllerCommands.SET_CIP, packet);
					var data = new byte[32];
					data[0] = Convert.ToByte(packet.Data.Cloud);
					if (!string.IsNullOrEmpty(packet.Data.Ip))
					{
						var ip = IPAddress.Parse(packet.Data.Ip).GetAddressBytes();
						if (ip.Length == 4)
							Array.Copy(ip, 0, data, 1, ip.Length);
					}

					if (!string.IsNullOrEmpty(packet.Data.Mask))
					{
						var mask = IPAddress.Parse(packet.Data.Mask).GetAddressBytes();
						if (mask.Length == 4)
							Array.Copy(mask, 0, data, 5, mask.Length);
					}

					if (!string.IsNullOrEmpty(packet.Data.Gate))
					{
						var gate = IPAddress.Parse(packet.Data.Gate).GetAddressBytes();
						if (gate.Length == 4)
							Array.Copy(gate, 0, data, 9, gate.Length);
					}

					if (!string.IsNullOrEmpty(packet.Data.Dns))
					{
						var dns = IPAddress.Parse(packet.Data.Dns).GetAddressBytes();
						if (dns.Length == 4)
							Array.Copy(dns, 0, data, 13, dns.Length);
					}

					data[17] = Convert.ToByte(packet.Data.HideSsid);
					data[18] = Convert.ToByte(packet.Data.Restart);
					data[19] = Convert.ToByte(packet.Data.WiFiMode);

					// Ports are cut to 16 bits: 65535 becomes the short -1 and is sent as FF FF,
					// which GetNetworkSettings reads back as 65535.
					var port = BitConverter.GetBytes((short)packet.Data.Port);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(port);
					Array.Copy(port, 0, data, 20, port.Length);

					var cloudPort = BitConverter.GetBytes((short)packet.Data.CloudPort);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(cloudPort);
					Array.Copy(cloudPort, 0, data, 22, cloudPort.Length);
					var cloudId = BitConverter.GetBytes(packet.Data.CloudId);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(cloudId);
					Array.Copy(cloudId, 0, data, 24, cloudId.Length);
					if (!string.IsNullOrEmpty(packet.Data.CloudIp))
					{
						var cloudIp = IPAddress.Parse(packet.Data.CloudIp).GetAddressBytes();
						if (cloudIp.Length == 4)
							Array.Copy(cloudIp, 0, data, 28, cloudIp.Length);
					}

					SetData(ref packetBytes, data, 0);
					var result = ReadWritePacketWithAuth(context, packetBytes);
					if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.SET_CIP))
					{
						return Task.FromResult<object>(null);
					}

					throw GetLastError(ControllerCommands.SET_CIP);
				},
				command: ControllerCommands.SET_CIP);
		}

		/// <summary>
		/// Reads settings, network settings, memory info, RS-485 state, station SSID and password
		/// and the access-point credentials in sequence within one ExecuteSingleCommand call. Only
		/// the first request goes through ReadWritePacketWithAuth. Any failed step throws, and
		/// nothing collected so far is returned.
		/// </summary>
		public Task<FullControllerResponse> GetFullSettings(ControllerPacket packet, CancellationToken token = default)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				// Cancellation is checked between requests, not during them, so a request already
				// sent still completes before the token takes effect.
				token.ThrowIfCancellationRequested();

				var settingsResult = ReadWritePacketWithAuth(context, BuildPacket(ControllerCommands.GET_SETTINGS, packet));
				if (!IsSuccess(settingsResult) || !VerifyPacketCommand(settingsResult, ControllerCommands.GET_SETTINGS))
					throw GetLastError(ControllerCommands.GET_SETTINGS);

				var fullResponse = new FullControllerResponse();
				
				var data = GetData(settingsResult);
				fullResponse.ControllerSettings = GetControllerSettings(data);
				token.ThrowIfCancellationRequested();

				// No command is passed to ExecuteSingleCommand for this batch; each step raises
				// its own GetLastError.
				var networkSettingsResult = ReadWritePacket(context, BuildPacket(ControllerCommands.GET_CIP, packet));
				if (!IsSuccess(networkSettingsResult) || !VerifyPacketCommand(networkSettingsResult, ControllerCommands.GET_CIP))
					throw GetLastError(ControllerCommands.GET_CIP);

				fullResponse.NetworkSettings = GetNetworkSettings(networkSettingsResult);
				token.ThrowIfCancellationRequested();

				var memoryInfoResult = ReadWritePacket(context, BuildPacket(ControllerCommands.GET_MEM_INFO, packet));
				if (!IsSuccess(memoryInfoResult) || !VerifyPacketCommand(memoryInfoResult, ControllerCommands.GET_MEM_INFO))
					throw GetLastError(ControllerCommands.GET_MEM_INFO);

				var protocol485Result = ReadWritePacket(context, BuildPacket(ControllerCommands.GET_485, packet));
				if (!IsSuccess(protocol485Result) || !VerifyPacketCommand(protocol485Result, ControllerCommands.GET_485))
					throw GetLastError(ControllerCommands.GET_485);
				// The RS-485 flag comes from a separate reply but is stored on the network
				// settings object.
				fullResponse.NetworkSettings.Protocol485 = BitConverter.ToBoolean(GetData(protocol485Result, 1, 0), 0);

				token.ThrowIfCancellationRequested();
				fullResponse.MemoryInfo = GetMemoryInfo(memoryInfoResult);
				token.ThrowIfCancellationRequested();

				var wifiSsidResult = ReadWritePacket(context, BuildPacket(ControllerCommands.GET_SSID, packet));
				if (!IsSuccess(wifiSsidResult) || !VerifyPacketCommand(wifiSsidResult, ControllerCommands.GET_SSID))
					throw GetLastError(ControllerCommands.GET_SSID);
				fullResponse.WiFiSSid = Encoding.Default.GetString(GetData(wifiSsidResult, 0, 0)).TrimEnd('\0');

				token.ThrowIfCancellationRequested();
				var wifiPasswordResult = ReadWritePacket(context, BuildPacket(ControllerCommands.GET_PASS, packet));
				if (!IsSuccess(wifiPasswordResult) || !VerifyPacketCommand(wifiPasswordResult, ControllerCommands.GET_PASS))
					throw GetLastError(ControllerCommands.GET_PASS);
				fullResponse.WiFiPassword = Encoding.Default.GetString(GetData(wifiPasswordResult, 0, 0)).TrimEnd('\0');

				token.ThrowIfCancellationRequested();

				var apSsidResult = ReadWritePacket(context, BuildPacket(ControllerCommands.GET_AP_SSID_PASSWORD, packet));
				if (!IsSuccess(apSsidResult) || !VerifyPacketCommand(apSsidResult, ControllerCommands.GET_AP_SSID_PASSWORD))
					throw GetLastError(ControllerCommands.GET_AP_SSID_PASSWORD);
				var apSsid = Encoding.Default.GetString(GetData(apSsidResult, 15, 0)).TrimEnd('\0');
				var apPass = Encoding.Default.GetString(GetData(apSsidResult, 16, 16)).TrimEnd('\0');
				fullResponse.APSSid = apSsid;
				fullResponse.APPassword = apPass;

				return Task.FromResult(fullResponse);
			});
		}

		public Task AddTimeSchedule(ControllerPacket<TimeSchedulePackage> packet)
		{
			return AddEditTimeSchedule(ControllerCommands.ADD_TIME_SCHEDULE, packet);
		}
		public Task EditTimeSchedule(ControllerPacket<TimeSchedulePackage> packet)
		{
			return AddEditTimeSchedule(ControllerCommands.EDIT_TIME_SCHEDULE, packet);
		}

		/// <summary>
		/// Builds the packet before entering ExecuteSingleCommand, so the sender is filled in and
		/// the schedule is encoded before the per-controller wait; a bad schedule throws before any
		/// connection is made.
		/// </summary>
		private Task AddEditTimeSchedule(ControllerCommands command, ControllerPacket<TimeSchedulePackage> packet)
		{
			byte[] packBytes = null;
			packBytes = BuildPacket(command, packet);
			SetData(ref packBytes, TransformTimeSchedule(packet.Data), 0);
			return ExecuteSingleCommand(packet, context =>
			{
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, command))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(command);
			}, command: command);
		}

		/// <summary>
		/// Places the control point id at bytes 0-1 of the delete block. The packet is built
		/// outside the semaphore, as in AddEditTimeSchedule.
		/// </summary>
		public Task DeleteTimeSchedule(ControllerPacket<KeyAccessBindControlPoint> packet)
		{
			byte[] packBytes = null;
			packBytes = BuildPacket(ControllerCommands.DEL_TIME_SCHEDULE, packet);
			var deleteData = new byte[32];
			var data = BitConverter.GetBytes(packet.Data.ControlPointInternalId);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(data);

			Array.Copy(data, 0, deleteData, 0, 2);
			SetData(ref packBytes, deleteData, 0);
			return ExecuteSingleCommand(packet, context =>
			{
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.DEL_TIME_SCHEDULE))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.DEL_TIME_SCHEDULE);
			}, command: ControllerCommands.DEL_TIME_SCHEDULE);
		}

		/// <summary>
		/// Streams one WRITE_ALL_TIME_SCHEDULE packet per schedule with the same pacing and RS-485
		/// spacing as WriteAllUsers, then reads one final reply. Unlike WriteAllUsers, this call
		/// does not pass noDelay.
		/// </summary>
		public Task WriteAllTimeSchedule(ControllerPacket<List<TimeSchedulePackage>> packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, async context =>
			{
				context.BufferSize = packetInfo.Data.Count * PacketSize;
				context.IsBuffered = true;
				foreach (var timeSchedule in packetInfo.Data)
				{
					var packBytes = BuildPacket(ControllerCommands.WRITE_ALL_TIME_SCHEDULE, packetInfo);
					SetData(ref packBytes, TransformTimeSchedule(timeSchedule), 0);
					await PacketTransferErrorListen(context, ControllerCommands.WRITE_ALL_TIME_SCHEDULE);
					WritePacket(context, packBytes);
					if (packetInfo.Protocol485)
					{
						await Task.Delay(70);
					}
					ItemUploaded?.Invoke(timeSchedule, EventArgs.Empty);
				}
				var result = ReadPacket(context);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.WRITE_ALL_TIME_SCHEDULE))
				{
					return true;
				}

				throw GetLastError(ControllerCommands.WRITE_ALL_TIME_SCHEDULE);
			}, packetTransferLength: packetInfo.Data.Count, command: ControllerCommands.WRITE_ALL_TIME_SCHEDULE, packetTransfer: true);
		}

		/// <summary>
		/// Block: bytes 0-1 hold the control point, bytes 2-8 hold day flags from Sunday to
		/// Saturday, and two time windows sit at 9-16 and 17-24 as seconds since midnight.
		/// </summary>
		private byte[] TransformTimeSchedule(TimeSchedulePackage model)
		{
			Logger.MethodStarted(nameof(TransformTimeSchedule));
			var packetBytes = new byte[32];
			var controlPointIdArray = BitConverter.GetBytes((short)model.ControlPointInternalId);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(controlPointIdArray);
			Array.Copy(controlPointIdArray, 0, packetBytes, 0, 2);
			// A day is on when any schedule for that weekday has an Id above zero; schedules with
			// Id 0 do not turn days on.
			packetBytes[2] = (byte)(model.TimeSchedules.Any(x => x.WeekDay == DayOfWeek.Sunday && x.Id > 0) ? 1 : 0);
			packetBytes[3] = (byte)(model.TimeSchedules.Any(x => x.WeekDay == DayOfWeek.Monday && x.Id > 0) ? 1 : 0);
			packetBytes[4] = (byte)(model.TimeSchedules.Any(x => x.WeekDay == DayOfWeek.Tuesday && x.Id > 0) ? 1 : 0);
			packetBytes[5] = (byte)(model.TimeSchedules.Any(x => x.WeekDay == DayOfWeek.Wednesday && x.Id > 0) ? 1 : 0);
			packetBytes[6] = (byte)(model.TimeSchedules.Any(x => x.WeekDay == DayOfWeek.Thursday && x.Id > 0) ? 1 : 0);
			packetBytes[7] = (byte)(model.TimeSchedules.Any(x => x.WeekDay == DayOfWeek.Friday && x.Id > 0) ? 1 : 0);
			packetBytes[8] = (byte)(model.TimeSchedules.Any(x => x.WeekDay == DayOfWeek.Saturday && x.Id > 0) ? 1 : 0);
			// Only the first schedule that has both first-window times supplies the windows, and
			// they serve every enabled day. Its second window is written only when both second
			// times are present.
			var firstTimeSchedule = model.TimeSchedules.FirstOrDefault(x => x.StartTime1 != null && x.EndTime1 != null);
			if (firstTimeSchedule != null)
			{
				byte[] timeArray = null;
				if (firstTimeSchedule.StartTime1 != null)
				{
					if (firstTimeSchedule.EndTime1 != null)
					{
						// Example: 08:30 is 30600 seconds, 0x7788, stored as 00 00 77 88.
						timeArray = BitConverter.GetBytes((int)firstTimeSchedule.StartTime1.Value.TotalSeconds);
						if (BitConverter.IsLittleEndian)
							Array.Reverse(timeArray);
						Array.Copy(timeArray, 0, packetBytes, 9, 4);

						timeArray = BitConverter.GetBytes((int)firstTimeSchedule.EndTime1.Value.TotalSeconds);
						if (BitConverter.IsLittleEndian)
							Array.Reverse(timeArray);
						Array.Copy(timeArray, 0, packetBytes, 13, 4);
					}
				}

				if (firstTimeSchedule.StartTime2 != null)
				{
					if (firstTimeSchedule.EndTime2 != null)
					{
						timeArray = BitConverter.GetBytes((int)firstTimeSchedule.StartTime2.Value.TotalSeconds);
						if (BitConverter.IsLittleEndian)
							Array.Reverse(timeArray);
						Array.Copy(timeArray, 0, packetBytes, 17, 4);

						timeArray = BitConverter.GetBytes((int)firstTimeSchedule.EndTime2.Value.TotalSeconds);
						if (BitConverter.IsLittleEndian)
							Array.Reverse(timeArray);
						Array.Copy(timeArray, 0, packetBytes, 21, 4);
					}
				}
			}
			Logger.MethodEnded(nameof(TransformTimeSchedule));
			return packetBytes;
		}

		public Task<bool> DeleteAllSchedules(ControllerPacket packetInfo)
		{
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packBytes = BuildPacket(ControllerCommands.DELETE_ALL_TIME_SCHEDULES, packetInfo);
				var result = ReadWritePacketWithAuth(context, packBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.DELETE_ALL_TIME_SCHEDULES))
					return Task.FromResult(true);
				throw GetLastError(ControllerCommands.DELETE_ALL_TIME_SCHEDULES);
			}, command: ControllerCommands.DELETE_ALL_TIME_SCHEDULES);
		}

		/// <summary>
		/// Byte 0 is a signed mode, bytes 1-6 hold the voltage as NUL-padded text and bytes 7-10
		/// hold a signed big-endian RSSI.
		/// </summary>
		public Task<ManualControlInfoContainer> GetManualControlInfo(ControllerPacket packet)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				var result = ReadWritePacketWithAuth(context, BuildPacket(ControllerCommands.GET_RELAY_TEST, packet));
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.GET_RELAY_TEST))
				{
					var signedData = GetData(result, 1, 0);
					var manualControlInfoBytes = GetData(result, 6, 1);
					string voltageValue = System.Text.Encoding.Default.GetString(manualControlInfoBytes).TrimEnd('\0');
					var rssiArray = GetData(result, 4, 7);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(rssiArray);
					var rssi = BitConverter.ToInt32(rssiArray, 0);
					// The mode is parsed from its decimal text; if TryParse fails, the mode stays
					// at the enum's default value.
					Enum.TryParse(((sbyte)signedData[0]).ToString(), out ManualControlInfo manualControlMode);
					var test = new ManualControlInfoContainer
					{
						Voltage = voltageValue,
						Mode = manualControlMode,
						Rssi = rssi
					};
					return Task.FromResult(test);
				}

				throw GetLastError(ControllerCommands.GET_RELAY_TEST);
			}, command:ControllerCommands.GET_RELAY_TEST);
		}

		/// <summary>
		/// Sends the relay action as a single byte after the usual login and requires a RELAY_TEST
		/// reply.
		/// </summary>
		public Task ManualControl(ControllerPacket<ManualControlAction> packet)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				byte[] packBytes = null;

				packBytes = BuildPacket(ControllerCommands.RELAY_TEST, packet);

				var packetData = new byte[1];
				packetData[0] = (byte)packet.Data;
				SetData(ref packBytes, packetData, 0);
				var result = ReadWritePacketWithAuth(context, packBytes);

				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.RELAY_TEST))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.RELAY_TEST);
			}, command: ControllerCommands.RELAY_TEST);
		}

		public Task Set485(ControllerPacket<bool> packet)
		{
			return ExecuteSingleCommand(packet, context =>
			{
				byte[] packBytes = null;
				packBytes = BuildPacket(ControllerCommands.SET_485, packet);
				var packetData = new byte[1];
				packetData[0] = Convert.ToByte(packet.Data);
				SetData(ref packBytes, packetData, 0);
				var result = ReadWritePacketWithAuth(context, packBytes);

				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.SET_485))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.SET_485);
			}, command: ControllerCommands.SET_485);
		}
		/// <summary>
		/// Uses ReadWritePacket without the login step, and checks the reply after
		/// ExecuteSingleCommand returns, so a failure is raised outside the semaphore hold from the
		/// LastErrorCode at that point.
		/// </summary>
		public async Task<bool> Get485(ControllerPacket packet)
		{
			var data = await ExecuteSingleCommand(packet, context =>
			{
				var result = ReadWritePacket(context, BuildPacket(ControllerCommands.GET_485, packet));
				return Task.FromResult(result);
			}, command: ControllerCommands.GET_485);

			if (IsSuccess(data) && VerifyPacketCommand(data, ControllerCommands.GET_485))
			{
				return BitConverter.ToBoolean(GetData(data, 1, 0), 0);
			}

			throw GetLastError(ControllerCommands.GET_485);
		}
		/// <summary>
		/// Sends the reset action byte after a login and reads no reply, since the controller gets
		/// no chance to answer before the 250 ms pause and the lingering close end the call.
		/// </summary>
		public Task ResetToFactory(ControllerPacket<ResetToFactoryAction> packetInfo)
		{
			var command = ControllerCommands.RESTORE_FACTORY_SETTINGS;
			return ExecuteSingleCommand(packetInfo, async context =>
			{
				var packetBytes = BuildPacket(command, packetInfo);
				var data = new byte[1];
				data[0] = (byte)packetInfo.Data;
				SetData(ref packetBytes, data, 0);
				WritePacketWithAuth(context, packetBytes);
				await Task.Delay(250);
				return Task.FromResult(true);
			}, command: command,
				noDelay: true,
				lingerOption: DefaultLingerOption
			);
		}

		/// <summary>
		/// Logs in explicitly and requires a LOGIN reply, then writes RESTART without waiting for
		/// an answer; the packet is built before the login.
		/// </summary>
		public Task Restart(ControllerPacket packetInfo)
		{
			var command = ControllerCommands.RESTART;
			return ExecuteSingleCommand(packetInfo, async context =>
			{
				var packetBytes = BuildPacket(command, packetInfo);
				var result = LoginCommand(context);
				if (IsSuccess(result) && VerifyPacketCommand(result, ControllerCommands.LOGIN))
				{
					WritePacket(context, packetBytes);
					await Task.Delay(250);
					return Task.FromResult(true);
				}

				throw GetLastError(ControllerCommands.LOGIN);
			}, command: command,
				noDelay: true,
				lingerOption: DefaultLingerOption
				);
		}

		/// <summary>
		/// Reads a pending reply only when a full PacketSize is already buffered on a connected
		/// socket, so with nothing waiting it returns without blocking. The reply's first two bytes
		/// are an unsigned big-endian delay in milliseconds that is waited out, e.g. 01 F4 pauses
		/// 500 ms.
		/// </summary>
		public async Task PacketTransferErrorListen(ITcpContext context, ControllerCommands command)
		{
			if (!context.TcpClient.Connected || context.TcpClient.Client.Available < PacketSize)
				return;

			var result = ReadPacket(context);

			if (!IsSuccess(result) || !VerifyPacketCommand(result, command))
				throw GetLastError(command);

			// A reply that fails or names another command throws here, which ends the bulk upload
			// before the next item is written.
			var timeData = GetData(result, 2, 0);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(timeData);
			var time = BitConverter.ToUInt16(timeData, 0);

			LogCommandData($"PACKET_TRANSFER_DELAY: {time} ms", result, context);
			await Task.Delay(time);
		}

		/// <summary>
		/// Byte 0 holds the anti-passback mode; when a time is given, its whole minutes go at bytes
		/// 1-2, e.g. 1.5 hours gives 90, sent as 00 5A. Without a time those bytes stay zero.
		/// </summary>
		public Task SetAPB(ControllerPacket<AntipassbackOptions> packetInfo)
		{
			var command = ControllerCommands.SET_APB_TIME;
			return ExecuteSingleCommand(packetInfo, context =>
			{
				var packetBytes = BuildPacket(command, packetInfo);
				SetData(ref packetBytes, new byte[] { (byte)packetInfo.Data.Mode }, 0);
				if (packetInfo.Data.Time != null)
				{
					var timeData = BitConverter.GetBytes((short)packetInfo.Data.Time.Value.TotalMinutes);
					if (BitConverter.IsLittleEndian)
						Array.Reverse(timeData);
					SetData(ref packetBytes, timeData, 1);
				}

				var result = ReadWritePacketWithAuth(context, packetBytes);
				if (IsSuccess(result) && VerifyPacketCommand(result, command))
				{
					return Task.FromResult(true);
				}

				throw GetLastError(command);
			}, command: command, noDelay: true
			);
		}

		/// <summary>
		/// Login, then a one-byte enable flag with no reply read; like the Wi-Fi switch, it relies
		/// on the 200 ms pause and the lingering close to get the packet out.
		/// </summary>
		public Task ToggleWifiConnection(ControllerPacket<bool> packetInfo)
		{
			var command = ControllerCommands.ENABLE_CONNECTION;
			return ExecuteSingleCommand(packetInfo, async context =>
			{
				var packetBytes = BuildPacket(command, packetInfo);
				SetData(ref packetBytes, new byte[] { Convert.ToByte(packetInfo.Data) }, 0);
				WritePacketWithAuth(context, packetBytes);
				await Task.Delay(200);
				return Task.FromResult(true);
			}, command: command,
				noDelay: true,
				lingerOption: DefaultLingerOption
			);
		}

		/// <summary>
		/// Reverses the SET_SETTINGS layout. Flag bytes are read through sbyte, so any non-zero
		/// byte counts as true.
		/// </summary>
		private ControllerSettings GetControllerSettings(byte[] data)
		{
			var settings = new ControllerSettings
			{
				WorkModeCode = (WorkMode)(sbyte)data[0],
				AccessModeCode = (AccessMode)(sbyte)data[1],
				RelayModeCode = (RelayMode)(sbyte)data[2],
				LockMode = Convert.ToBoolean((sbyte)data[3]),
				RelayDelayTime = data[4],
				DoorSensor = Convert.ToBoolean((sbyte)data[7]),
				Tamper = Convert.ToBoolean((sbyte)data[8]),
				Buzzer = Convert.ToBoolean((sbyte)data[9]),
				EntryReader = Convert.ToBoolean((sbyte)data[10]),
				DoorBreakAlarm = Convert.ToBoolean((sbyte)data[11]),
				ColorLevel = data[15],
				LedForm = (LedForm)data[16],
				SecurityMode = Convert.ToBoolean((sbyte)data[17]),
				Antipassback = Convert.ToBoolean((sbyte)data[18]),
				RevertedByteOrder = Convert.ToBoolean((sbyte)data[19])
			};
			var impulseTime = new byte[2];
			Array.Copy(data, 5, impulseTime, 0, impulseTime.Length);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(impulseTime);
			settings.RelayImpulseTime = BitConverter.ToInt16(impulseTime, 0);
			// Color bytes are divided by 255, so 127 comes back as about 0.498 rather than the 0.5
			// that was sent.
			settings.Color = new Color(data[12] / 255d, data[13] / 255d, data[14] / 255d);
			return settings;
		}

		/// <summary>
		/// Mirrors the SET_CIP layout, except the restart byte at 18, which is not read back. Ports
		/// are read unsigned, so FF FF gives 65535; the cloud id is signed.
		/// </summary>
		private NetworkSettings GetNetworkSettings(byte[] settingsPacket)
		{
			var cloud = Convert.ToBoolean(GetData(settingsPacket, 1, 0).First());
			var ip = new IPAddress(GetData(settingsPacket, 4, 1)).ToString();
			var mask = new IPAddress(GetData(settingsPacket, 4, 5)).ToString();
			var gate = new IPAddress(GetData(settingsPacket, 4, 9)).ToString();
			var dns = new IPAddress(GetData(settingsPacket, 4, 13)).ToString();
			var hideSsid = Convert.ToBoolean(GetData(settingsPacket, 1, 17).First());
			int wifiMode = GetData(settingsPacket, 1, 19).First();

			var portData = GetData(settingsPacket, 2, 20);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(portData);
			var port = BitConverter.ToUInt16(portData, 0);

			var cloudPortData = GetData(settingsPacket, 2, 22);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(cloudPortData);
			var cloudPort = BitConverter.ToUInt16(cloudPortData, 0);

			var cloudIdData = GetData(settingsPacket, 4, 24);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(cloudIdData);
			var cloudId = BitConverter.ToInt32(cloudIdData, 0);

			var cloudIp = new IPAddress(GetData(settingsPacket, 4, 28)).ToString();

			return new NetworkSettings
			{
				Cloud = cloud,
				Port = port,
				CloudPort = cloudPort,
				CloudId = cloudId,
				CloudIp = cloudIp,
				Dns = dns,
				Gate = gate,
				HideSsid = hideSsid,
				Ip = ip,
				Mask = mask,
				WiFiMode = wifiMode
			};
		}

		/// <summary>
		/// Layout: bytes 0-1 hold users, 2-5 the users file size, 6-9 events, 10-11 schedules,
		/// 12-13 keys, 14-17 the file system size, byte 18 the device type and 19-30 a NUL-padded
		/// version string.
		/// </summary>
		private MemoryInfo GetMemoryInfo(byte[] packet)
		{
			var memoryInfo = new MemoryInfo();

			var totalUsers = GetData(packet, 2, 0);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(totalUsers);
			memoryInfo.TotalUsers = BitConverter.ToInt16(totalUsers, 0);

			var usersFileSize = GetData(packet, 4, 2);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(usersFileSize);
			memoryInfo.UsersFileSize = BitConverter.ToInt32(usersFileSize, 0);

			var totalEvents = GetData(packet, 4, 6);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(totalEvents);
			memoryInfo.TotalEvents = BitConverter.ToInt32(totalEvents, 0);

			var totalSchedules = GetData(packet, 2, 10);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(totalSchedules);
			memoryInfo.TotalSchedules = BitConverter.ToInt16(totalSchedules, 0);

			var totalEncryptionKeys = GetData(packet, 2, 12);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(totalEncryptionKeys);
			memoryInfo.TotalEncryptionKeys = BitConverter.ToInt16(totalEncryptionKeys, 0);

			var fileSystemSize = GetData(packet, 4, 14);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(fileSystemSize);
			memoryInfo.FileSystemSize = BitConverter.ToInt32(fileSystemSize, 0);

			memoryInfo.Device = (DeviceType)GetData(packet, 1, 18).First();
			memoryInfo.DeviceVersion = Encoding.Default.GetString(GetData(packet, 12, 19)).TrimEnd('\0');
			return memoryInfo;
		}

		/// <summary>
		/// Entry point for every operation here: rejects an empty host and waits on the semaphore
		/// for host_port_recipient, so only one command at a time runs per controller. The base
		/// implementation then does the work, and the finally releases the slot on success or
		/// failure.
		/// </summary>
		protected override async Task<T> ExecuteSingleCommand<T>(ControllerPacket packetData, Func<ITcpContext, Task<T>> func, TimeSpan? timeOut = null, bool packetTransfer = false, int packetTransferLength = 1, ControllerCommands? command = null, bool noDelay = false, LingerOption lingerOption = null, CancellationToken cancellationToken = default)
		{
			bool semaphoreCanceled = false;
			try
			{
				if (string.IsNullOrWhiteSpace(packetData.HostName))
					throw new ControllerException(ErrorResource.ControllerConnectionFailed);
				// TryAdd keeps one semaphore per key when two calls create it at once; the loser's
				// new instance is dropped and the stored one is fetched below.
				if (!SemaphoreSlims.ContainsKey(
					$"{packetData.HostName}_{packetData.Port}_{packetData.Recipient}"))
				{
					SemaphoreSlims.TryAdd($"{packetData.HostName}_{packetData.Port}_{packetData.Recipient}",
						new SemaphoreSlim(1, 1));
				}
				if (SemaphoreSlims.TryGetValue($"{packetData.HostName}_{packetData.Port}_{packetData.Recipient}", out var semaphoreSlim))
				{
					try
					{
						// The token covers only the wait and what the base class does with it; a
						// cancelled wait holds no slot.
						await semaphoreSlim.WaitAsync(cancellationToken);
					}
					catch (OperationCanceledException e)
					{
						// The flag stops the finally from releasing a slot this call never took,
						// which would raise the count above one and let two commands run together.
						semaphoreCanceled = true;
						throw new ControllerException(DefaultErrorMessage, e, -1001);
					}
				}

				return await base.ExecuteSingleCommand(packetData, func, timeOut, packetTransfer,
					packetTransferLength, command, noDelay, lingerOption, cancellationToken);
			}
			finally
			{
				// The slot is looked up again by the same key, so the release hits the instance
				// that was waited on.
				if (SemaphoreSlims.TryGetValue($"{packetData.HostName}_{packetData.Port}_{packetData.Recipient}", out var semaphoreSlim))
				{
					if (!semaphoreCanceled)
						semaphoreSlim.Release();
				}
			}
		}

		/// <summary>
		/// A Sender of 0 is replaced by the app's ControllerAccessKey. The change is written into
		/// the caller's packet, so later uses of that object keep the key.
		/// </summary>
		protected override byte[] BuildPacket(ControllerCommands command, ControllerPacket packet)
		{
			packet.Sender = packet.Sender == 0 ? _appSettingsService.ControllerAccessKey : packet.Sender;
			return base.BuildPacket(command, packet);
		}

		/// <summary>
		/// Turns LastErrorCode into a ControllerException with a message for the command. Codes not
		/// listed for a command, and commands not listed, get the generic connection-failed message
		/// with the code attached.
		/// </summary>
		protected override ControllerException GetLastError(ControllerCommands? command = null, bool protocol485Error = false)
		{
			// RS-485 errors are handled first and ignore the command: code 10 means the RS-485
			// link failed.
			if (protocol485Error)
			{
				if (LastErrorCode == 10)
					return new ControllerException(ErrorResource.Protocol485ConnectionFailed, LastErrorCode);
				return new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode);
			}

			if (command != null)
				switch (command)
				{
					case {} when command == ControllerCommands.WRITE_ALL_USER:
					{
						if (LastErrorCode == 1)
							return new ControllerException(ErrorResource.KeyUsersSyncFailed, LastErrorCode);
						return new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode);
					}
					case {} when command == ControllerCommands.WRITE_ALL_TIME_SCHEDULE:
					{
						if (LastErrorCode == 1)
							return new ControllerException(ErrorResource.SchedulesSyncFailed, LastErrorCode);
						return new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode);
					}
					case {} when command == ControllerCommands.SET_CIP:
					{
						if (LastErrorCode == 10)
							return new ControllerException(ErrorResource.CloudConnectionToControllerFailed, LastErrorCode);
						return new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode);
					}
					case {} when command == ControllerCommands.LOGIN:
					{
						return LastErrorCode switch
						{
							1 => new ControllerException(AppResource.LoginFailed, LastErrorCode),
							10 => new ControllerException(ErrorResource.CloudConnectionToControllerFailed, LastErrorCode),
							_ => new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode)
						};
					}
					case {} when command == ControllerCommands.SET_MASTERCARD:
					{
						return LastErrorCode switch
						{
							3 => new ControllerException(ErrorResource.CardAlreadyInUseAsMasterCard, LastErrorCode),
							2 => new ControllerException(ErrorResource.CardReadError, LastErrorCode),
							1 => new ControllerException(ErrorResource.CardNotFoundOrDamaged, LastErrorCode),
							(-1) => new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode),
							_ => new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode)
						};
					}
					case {} when command == ControllerCommands.GET_CARD_NUMBER:
					{
						return LastErrorCode switch
						{
							3 => new ControllerException(ErrorResource.CardAlreadyInUse, LastErrorCode),
							2 => new ControllerException(ErrorResource.CardReadError, LastErrorCode),
							1 => new ControllerException(ErrorResource.CardNotFoundOrDamaged, LastErrorCode),
							(-1) => new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode),
							_ => new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode)
						};
					}
				}

			return new ControllerException(ErrorResource.ControllerConnectionFailed, LastErrorCode);
		}

		/// <summary>
		/// Logs in before writing and reads nothing after the write, for commands whose reply is
		/// not awaited; a failed login throws the LOGIN error and the packet is not sent.
		/// </summary>
		private void WritePacketWithAuth(ITcpContext context, byte[] packet)
		{
			var resultAuth = LoginCommand(context);
			if (IsSuccess(resultAuth))
			{
				WritePacket(context, packet);
				return;
			}

			throw GetLastError(ControllerCommands.LOGIN);
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Runs once. A semaphore whose count is 0 is released before it is disposed, and the map
		/// is then emptied, so later calls create fresh semaphores.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			if (disposing)
			{
				foreach (var semaphoreSlim in SemaphoreSlims)
				{
					if (semaphoreSlim.Value.CurrentCount == 0)
						semaphoreSlim.Value.Release();
					semaphoreSlim.Value.Dispose();
				}
				SemaphoreSlims.Clear();
			}

			_disposed = true;
		}
	}
}
