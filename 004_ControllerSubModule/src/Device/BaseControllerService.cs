/*
 * Talks to a controller over TCP using fixed-size binary packets. Each command opens its own
 * connection in ExecuteSingleCommand, which can send a packet-transfer preamble first and then
 * runs a caller-supplied function against a TcpContext that wraps the stream. BuildPacket writes
 * big-endian sender, recipient and command fields, SetData fills the data field, and GetData reads
 * it back. SetStringData, GetStringData and the preamble go through ReadWritePacketWithAuth, which
 * logs in again on the same connection before each packet. Replies are checked by IsSuccess and
 * VerifyPacketCommand. Protocol failures, socket errors, timeouts and cancellations all surface as
 * ControllerException.
 */
using ControllerSubModule.Logger;
using ControllerSubModule.Resources;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using XamBasePacket.Helpers;

namespace ControllerSubModule.Device
{
    /// <summary>
    /// Subclasses must supply GetLastError, which turns a failed reply into a ControllerException;
    /// every member that touches the packet layout is virtual and can be overridden.
    /// </summary>
    public abstract class BaseControllerService
    {
        protected readonly ILogger Logger;


        /// <summary>
        /// Fallback for the connect deadline, the socket send and receive timeouts, and the read
        /// wait in ReadPacket whenever a call passes no timeOut of its own.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(15);

        /// <summary>
        /// With 48 bytes the layout is: 3 start bytes, sender at 3–6, recipient at 7–10, command at
        /// 11–12, key index at 13, response code at 14, a 32-byte data field at 15–46, and the end
        /// byte at 47.
        /// </summary>
        protected virtual int PacketSize => 48;
        public string DefaultErrorMessage { get; set; } = "Connection to controller failed";
        /// <summary>
        /// Stays -1 until the first reply with a nonzero response code. IsSuccess overwrites it on
        /// each such failure, and a successful reply does not reset it.
        /// </summary>
        protected int LastErrorCode = -1;

        protected BaseControllerService(ILogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Performs a plain login exchange with no extra auth round trip and returns the sender ID
        /// from the reply. The recipient half is discarded. A rejected login throws
        /// GetLastError(Login), which passes through ExecuteSingleCommand's catch filter unchanged.
        /// </summary>
        public virtual Task<uint> Login(ControllerPacket packetInfo)
        {
            return ExecuteSingleCommand(
            packetInfo, context =>
            {
                var data = LoginCommand(context);
                if (IsSuccess(data))
                {
                    var (sender, _) = GetSenderAndRecipient(data);
                    return Task.FromResult(sender);
                }

                throw GetLastError(ControllerCommands.Login);
            },
            command: ControllerCommands.Login
            );
        }

        protected abstract ControllerException GetLastError(ControllerCommands? command = null, bool protocol485Error = false);

        /// <summary>
        /// The sender field is big-endian, so a little-endian host reverses it before conversion;
        /// for example, bytes 00 00 01 02 at positions 3–6 give a sender of 258.
        /// </summary>
        protected virtual (uint sender, uint recipient) GetSenderAndRecipient(byte[] packet)
        {
            var senderId = new byte[4] { packet[3], packet[4], packet[5], packet[6] };
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(senderId);
            }

            var sender = BitConverter.ToUInt32(senderId);

            var recipientId = new byte[4] { packet[7], packet[8], packet[9], packet[10] };
            var recipient = BitConverter.ToUInt32(recipientId);
            return (sender, recipient);
        }

        /// <summary>
        /// The length check runs inside the callback, after the connection is already open. The
        /// ArgumentException is therefore rewrapped by ExecuteSingleCommand as a
        /// ControllerException carrying DefaultErrorMessage. Success needs both a zero response
        /// code and the same command echoed back.
        /// </summary>
        protected virtual Task SetStringData(ControllerPacket<string> packetInfo, ControllerCommands command)
        {
            return ExecuteSingleCommand(
             packetInfo, context =>
             {
                 var packet = BuildPacket(command, packetInfo);

                 var data = new byte[32];
                 var bytes = Encoding.Default.GetBytes(packetInfo.Data);
                 // A string longer than 32 encoded bytes is rejected before the packet is sent.
                 // A string that fits is padded with zero bytes up
                 // to the byte before the end marker.
                 if (bytes.Length <= data.Length)
                 {
                     data = bytes;
                     SetData(ref packet, data, left: Convert.ToByte('\0'));
                 }
                 else
                 {
                     throw new ArgumentException($"Encoded value exceeds the {data.Length}-byte data field", nameof(packetInfo));
                 }

                 var response = ReadWritePacketWithAuth(context, packet);
                 if (IsSuccess(response) && VerifyPacketCommand(response, command))
                 {
                     return Task.FromResult(true);
                 }

                 throw GetLastError(command);
             },
             command: command
             );
        }

        /// <summary>
        /// Decodes the whole 32-byte data field (bytes 15–46) with the same Encoding.Default that
        /// SetStringData uses, then trims trailing zero padding. For example, "abc" written by
        /// SetStringData comes back as "abc"; zero bytes inside the string are kept.
        /// </summary>
        protected virtual Task<string> GetStringData(ControllerPacket packetInfo, ControllerCommands command)
        {
            return ExecuteSingleCommand(
             packetInfo, context =>
             {
                 var response = ReadWritePacketWithAuth(context, BuildPacket(command, packetInfo));

                 if (IsSuccess(response) && VerifyPacketCommand(response, command))
                 {
                     var answer = Encoding.Default.GetString(GetData(response)).TrimEnd('\0');
                     return Task.FromResult(answer);
                 }

                 throw GetLastError(command);
             },
             command: command);
        }

        /// <summary>
        /// A reply counts as a success only when it is exactly PacketSize bytes long and byte 14 is
        /// zero. A reply of the wrong length fails without updating LastErrorCode, so the log and
        /// GetLastError still see the previous code, or -1.
        /// </summary>
        protected virtual bool IsSuccess(byte[] packet)
        {
            Logger.MethodStarted(nameof(IsSuccess), LoggerConstants.Prefix, $"P:{BitConverter.ToString(packet)}");
            const int responseCodeindex = 14;
            if (packet.Length == PacketSize)
            {
                if (packet[responseCodeindex] == 0)
                {
                    Logger.LogEvent(nameof(IsSuccess), LoggerConstants.Prefix, $"P:{BitConverter.ToString(packet)}", "R:SUCCESS");
                    return true;
                }

                LastErrorCode = packet[responseCodeindex];
            }
            Logger.LogEvent(nameof(IsSuccess), LoggerConstants.Prefix, $"P:{BitConverter.ToString(packet)}", "R:FAILED", $"ERR_CODE:{LastErrorCode}");
            return false;
        }

        /// <summary>
        /// Reads bytes 11–12 as a big-endian short; for example, 00 05 becomes 5. That value is
        /// cast to the enum and compared, even when it matches no named member.
        /// </summary>
        protected virtual bool VerifyPacketCommand(byte[] packet, ControllerCommands expected)
        {
            Logger.MethodStarted(nameof(VerifyPacketCommand), LoggerConstants.Prefix, $"P:{BitConverter.ToString(packet)}", $"E:{expected}");

            const int commandIndex = 11;
            var possibleCommand = new byte[2] { packet[commandIndex], packet[commandIndex + 1] };
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(possibleCommand);
            }

            var actual = (ControllerCommands)BitConverter.ToInt16(possibleCommand);

            Logger.MethodEnded(nameof(VerifyPacketCommand), LoggerConstants.Prefix, $"P:{BitConverter.ToString(packet)}", $"E:{expected}", $"A:{actual}");

            return actual == expected;
        }

        /// <summary>
        /// With Protocol485 set, the header recipient is Protocol485Recipient. The ordinary
        /// Recipient is then carried inside the data of the transfer preamble built in
        /// ExecuteSingleCommand.
        /// </summary>
        protected virtual byte[] BuildPacket(ControllerCommands command, ControllerPacket packet)
        {
            return BuildPacket(command, packet.Sender, packet.Protocol485 ? packet.Protocol485Recipient : packet.Recipient, packet.EncryptionKeyIndex);
        }

        /// <summary>
        /// Example: sender 258 writes 00 00 01 02 into bytes 3–6. encryptionKeyIndex is cut to a
        /// byte, so 256 becomes 0. Bytes 14–46 stay zero, so a fresh packet has response code 0 and
        /// an empty data field until SetData fills it.
        /// </summary>
        protected virtual byte[] BuildPacket(ControllerCommands command, uint senderId, uint recipientId, int encryptionKeyIndex = 0)
        {
            Logger.MethodStarted(nameof(BuildPacket), LoggerConstants.Prefix, $"C:{command}", $"S:{senderId}", $"R:{recipientId}");

            var newPacket = new byte[PacketSize];
            const int startIndex = 0;
            const int senderIdFirstIndex = 3;
            const int recipientIdFirstIndex = 7;
            const int commandFirstIndex = 11;
            const int encryptionKeyByteIndex = 13;
            const int endByteIndex = 47;
            newPacket[startIndex] = 0x3C;
            newPacket[startIndex + 1] = 0x3C;
            newPacket[startIndex + 2] = 0x3C;
            var senderBytes = BitConverter.GetBytes(senderId);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(senderBytes);
            }

            if (senderBytes.Length == 4)
            {
                newPacket[senderIdFirstIndex] = senderBytes[0];
                newPacket[senderIdFirstIndex + 1] = senderBytes[1];
                newPacket[senderIdFirstIndex + 2] = senderBytes[2];
                newPacket[senderIdFirstIndex + 3] = senderBytes[3];
            }

            var recipientBytes = BitConverter.GetBytes(recipientId);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(recipientBytes);
            }

            if (recipientBytes.Length == 4)
            {
                newPacket[recipientIdFirstIndex] = recipientBytes[0];
                newPacket[recipientIdFirstIndex + 1] = recipientBytes[1];
                newPacket[recipientIdFirstIndex + 2] = recipientBytes[2];
                newPacket[recipientIdFirstIndex + 3] = recipientBytes[3];
            }

            // The command is written as a big-endian short, which is the order VerifyPacketCommand
            // expects when it reads a reply.
            var commandBytes = BitConverter.GetBytes((short)command);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(commandBytes);
            }

            if (commandBytes.Length == 2)
            {
                newPacket[commandFirstIndex] = commandBytes[0];
                newPacket[commandFirstIndex + 1] = commandBytes[1];
            }

            newPacket[encryptionKeyByteIndex] = (byte)encryptionKeyIndex;
            newPacket[endByteIndex] = 0x3e;

            Logger.MethodEnded(nameof(BuildPacket), LoggerConstants.Prefix, $"C:{command}", $"S:{senderId}", $"R:{recipientId}");

            return newPacket;
        }

        /// <summary>
        /// Copies data into the data field starting at 15 + offset and stops before the end byte.
        /// For example, 4 bytes with left null fill 15–18 and stop; with left 0 they also zero
        /// 19–46. Bytes beyond what fits are ignored, so 40 bytes at offset 0 write only the first
        /// 32.
        /// </summary>
        protected virtual void SetData(ref byte[] packet, byte[] data, int offset = 0, byte? left = null)
        {
            for (var i = 15 + offset; i < PacketSize - 1; i++)
            {
                if (data.Length > i - (15 + offset))
                {
                    packet[i] = data[i - (15 + offset)];
                }
                else
                {
                    if (left == null)
                    {
                        break;
                    }
                    packet[i] = left.Value;
                }
            }
            LogCommandData(LoggerConstants.SetData, data);
            LogCommandData(LoggerConstants.SetFullPacket, packet);
        }

        /// <summary>
        /// With takeWhile set, length is ignored and reading stops at the first byte the predicate
        /// rejects. Otherwise a length of 0 means 32, so the default call returns bytes 15–46 of a
        /// 48-byte packet.
        /// </summary>
        protected virtual byte[] GetData(byte[] packet, int length = 0, int offset = 0, Func<byte, bool> takeWhile = null)
        {
            LogCommandData(LoggerConstants.GetFullPacket, packet);
            if (takeWhile != null)
            {
                var rawData = packet.Skip(15 + offset).TakeWhile(takeWhile).ToArray();
                LogCommandData(LoggerConstants.GetRawData, rawData);
                return rawData;
            }
            var data = packet.Skip(15 + offset).Take(length != 0 ? length : 32).ToArray();
            LogCommandData(LoggerConstants.GetRawData, data);
            return data;
        }

        /// <summary>
        /// Unpacks the options object into the full overload one field at a time, so both paths
        /// behave the same.
        /// </summary>
        protected virtual Task<T> ExecuteSingleCommand<T>(TcpCommandParams<T> options)
        {
            return ExecuteSingleCommand(
            options.PacketData,
            options.Executuion,
            options.TimeOut,
            options.PacketTransfer,
            options.PacketTransferLength,
            options.Command,
            options.NoDelay,
            options.LingerOption,
            options.CancellationToken);
        }

        /// <summary>
        /// Each call uses a new TcpClient and returns func's result. ControllerExceptions raised
        /// inside func propagate unchanged, and every other failure is wrapped in a
        /// ControllerException.
        /// </summary>
        protected virtual async Task<T> ExecuteSingleCommand<T>(
            ControllerPacket packetData,
            Func<ITcpContext, Task<T>> func,
            TimeSpan? timeOut = null,
            bool packetTransfer = false,
            int packetTransferLength = 1,
            ControllerCommands? command = null,
            bool noDelay = false,
            LingerOption lingerOption = null,
            CancellationToken cancellationToken = default
        )
        {
            try
            {
                LogCommandExecution(LoggerConstants.Started, packetData, timeOut, packetTransfer, packetTransferLength, command, noDelay);
                // This deadline source only guards the connect. Later steps rely on the socket
                // timeouts, the ReadPacket wait and the caller's cancellationToken carried by
                // TcpContext.
                using var linkedCancellation = new CancellationTokenSource(timeOut ?? Timeout);
                var canceledTaskSource = new TaskCompletionSource<bool>();

                using var tcpClient = new TcpClient
                {
                    ReceiveTimeout = (int)(timeOut ?? Timeout).TotalMilliseconds,
                    SendTimeout = (int)(timeOut ?? Timeout).TotalMilliseconds,
                    SendBufferSize = PacketSize,
                    ReceiveBufferSize = PacketSize,
                    NoDelay = noDelay
                };
                if (lingerOption != null)
                {
                    tcpClient.LingerState = lingerOption;
                }
                LogCommandExecution(LoggerConstants.ConnectInitiated, packetData, timeOut, packetTransfer, packetTransferLength, command, noDelay);
                var connectAsync = tcpClient.ConnectAsync(packetData.HostName, packetData.Port);
                // Races the connect against a task that completes when the deadline fires. If the
                // deadline wins, the resulting OperationCanceledException is mapped to
                // ConnectionCanceled below.
                await using (linkedCancellation.Token.Register(() => canceledTaskSource.TrySetResult(true)))
                {
                    var cancelTask = await Task.WhenAny(connectAsync, canceledTaskSource.Task);
                    if (cancelTask != connectAsync)
                    {
                        throw new OperationCanceledException(linkedCancellation.Token);
                    }
                    // Rethrows the inner exception so that a refused or unreachable host reaches
                    // the SocketException handler instead of the generic one.
                    if (connectAsync.Exception?.InnerException != null)
                    {
                        throw connectAsync.Exception.InnerException;
                    }
                }
                LogCommandExecution(LoggerConstants.Connected, packetData, timeOut, packetTransfer, packetTransferLength, command, noDelay);

                await using var networkStream = tcpClient.GetStream();
                using var tcpContext = new TcpContext(networkStream, tcpClient, packetData, timeOut ?? Timeout, cancellationToken);
                // A Protocol485 packet always gets this preamble, even when packetTransfer is
                // false, and func runs only after the controller accepts it.
                if (packetTransfer || packetData.Protocol485)
                {
                    LogCommandExecution(LoggerConstants.PacketTransfer, packetData, timeOut, packetTransfer, packetTransferLength, command, noDelay);
                    var transferMessage = BuildPacket(ControllerCommands.PacketTransfer, packetData);
                    var data = new byte[32];
                    // The transfer length goes big-endian into data bytes 0–1; for example, 1
                    // becomes 00 01.
                    var transferLengthBytes = BitConverter.GetBytes((short)packetTransferLength);
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(transferLengthBytes);
                    }

                    Array.Copy(transferLengthBytes, 0, data, 0, 2);
                    if (packetData.Protocol485)
                    {
                        var protocol485Recipient = BitConverter.GetBytes(packetData.Recipient);
                        if (BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(protocol485Recipient);
                        }

                        // The real Recipient goes big-endian into data bytes 2–5, because the
                        // header carries Protocol485Recipient instead.
                        Array.Copy(protocol485Recipient, 0, data, 2, 4);
                    }
                    // left is null, so the rest of the data field keeps the zeros of the new
                    // 32-byte array.
                    SetData(ref transferMessage, data);

                    ThrowIfCanceled(tcpContext);
                    var response = ReadWritePacketWithAuth(tcpContext, transferMessage);

                    if (!IsSuccess(response) || !VerifyPacketCommand(response, ControllerCommands.PacketTransfer))
                    {
                        throw GetLastError(command, packetData.Protocol485);
                    }
                    // func runs on the same connection as the preamble; its own BuildPacket calls
                    // still see Protocol485 and address Protocol485Recipient.
                    var result = await func.Invoke(tcpContext);

                    tcpClient.Close();

                    LogCommandExecution(LoggerConstants.Disconnected, packetData, timeOut, packetTransfer, packetTransferLength, command, noDelay);
                    return result;
                }

                ThrowIfCanceled(tcpContext);

                var result1 = await func.Invoke(tcpContext);
                LogCommandExecution(LoggerConstants.Disconnected, packetData, timeOut, packetTransfer, packetTransferLength, command, noDelay);
                tcpClient.Close();
                return result1;
            }
            catch (OperationCanceledException ex)
            {
                // Covers both the connect deadline and ThrowIfCanceled on the caller's token, and
                // reports them as ConnectionCanceled.
                LogCommandExecution(LoggerConstants.Canceled, packetData, timeOut, packetTransfer, packetTransferLength, command, noDelay);
                throw new ControllerException($"Device connection: {ex.Message}", ex,
                    (int)ControllerExceptionCodes.ConnectionCanceled);
            }
            catch (TimeoutException ex)
            {
                // Raised by ReadPacket when no data arrives within the wait, and reported as
                // ConnectionTimeout.
                LogCommandExecution(LoggerConstants.Timeout, packetData, timeOut, packetTransfer, packetTransferLength, command, noDelay);
                throw new ControllerException(ex.Message ?? DefaultErrorMessage, ex,
                    (int)ControllerExceptionCodes.ConnectionTimeout);
            }
            catch (SocketException ex)
            {
                LogCommandExecutionError(LoggerConstants.SocketError, packetData, ex, timeOut, packetTransfer, packetTransferLength, command, noDelay);
                throw new ControllerException(ex.Message ?? DefaultErrorMessage, ex);
            }
            catch (Exception ex) when (ex is not ControllerException)
            {
                // The filter lets exceptions from GetLastError pass through untouched; anything
                // else, such as the ArgumentException from SetStringData, is wrapped with
                // DefaultErrorMessage.
                LogCommandExecutionError(LoggerConstants.UnknownError, packetData, ex, timeOut, packetTransfer, packetTransferLength, command, noDelay);
                throw new ControllerException(DefaultErrorMessage, ex);
            }
            finally
            {
                // Runs on success and on every failure path, so each STARTED entry in the log is
                // paired with an ENDED entry.
                LogCommandExecution(LoggerConstants.Ended, packetData, timeOut, packetTransfer, packetTransferLength, command, noDelay);
            }
        }

        /// <summary>
        /// Writes one event with the packet, the command and the effective timeout, using short
        /// tags: T for timeout, PT for packet transfer, PTL for its length, ND for NoDelay.
        /// </summary>
        protected virtual void LogCommandExecution(
            string action,
            ControllerPacket packetData,
            TimeSpan? timeOut = null,
            bool packetTransfer = false,
            int packetTransferLength = 1,
            ControllerCommands? command = null,
            bool noDelay = false, string prefix = LoggerConstants.Prefix)
        {
            Logger.LogEvent(
               action: action,
               prefix: prefix,
               values: new[]
               {
                    "Packet: " + packetData.ToString(),
                    $"\nCommand :{command}",
                    $"T:{timeOut ?? Timeout}",
                    $"PT:{packetTransfer}",
                    $"PTL:{packetTransferLength}",
                    $"ND:{noDelay}",
               });
        }

        protected virtual void LogCommandExecutionError(
            string action,
            ControllerPacket packetData,
            Exception ex,
            TimeSpan? timeOut = null,
            bool packetTransfer = false,
            int packetTransferLength = 1,
            ControllerCommands? command = null,
            bool noDelay = false,
            string prefix = LoggerConstants.Prefix)
        {
            Logger.LogError(
                ex: ex,
               action: action,
               prefix: prefix,
               values: new[]
               {
                    "Packet: " + packetData.ToString(),
                    $"\nCommand :{command}",
                    $"T:{timeOut ?? Timeout}",
                    $"PT:{packetTransfer}",
                    $"PTL:{packetTransferLength}",
                    $"ND:{noDelay}"
               });
        }

        protected virtual void LogTcpContext(string action, ITcpContext context, string prefix = LoggerConstants.Prefix)
        {
            Logger.LogEvent(
                action: action,
                prefix: prefix,
                values: new[]
                {
                    context.ToString(),
                });
        }

        /// <summary>
        /// The context slot is an empty string when no context is given, and the bytes are logged
        /// as dash-separated hex.
        /// </summary>
        protected virtual void LogCommandData(string action, byte[] data, ITcpContext context = null, string prefix = LoggerConstants.Prefix)
        {
            Logger.LogEvent(
                action: action,
                prefix: prefix,
                values: new[]
                {
                    context?.ToString() ?? string.Empty,
                    $"\nRawData: {BitConverter.ToString(data)}"
                });
        }

        /// <summary>
        /// Makes one synchronous request and reply on the shared stream, and returns whatever
        /// ReadPacket returns, including null.
        /// </summary>
        protected virtual byte[] ReadWritePacket(ITcpContext context, byte[] packet)
        {
            WritePacket(context, packet);
            return ReadPacket(context);
        }

        /// <summary>
        /// Every call first sends a fresh login on the same connection and only then sends packet.
        /// A command therefore costs two round trips, and it is refused with GetLastError(Login) if
        /// the login reply fails either check.
        /// </summary>
        protected virtual byte[] ReadWritePacketWithAuth(ITcpContext context, byte[] packet)
        {
            var authRes = LoginCommand(context);
            if (IsSuccess(authRes) && VerifyPacketCommand(authRes, ControllerCommands.Login))
            {
                return ReadWritePacket(context, packet);
            }

            throw GetLastError(ControllerCommands.Login);
        }

        protected virtual void WritePacket(ITcpContext tcpContext, byte[] packet)
        {
            LogCommandData(LoggerConstants.WriteStarted, packet, tcpContext);
            ThrowIfCanceled(tcpContext);
            // leaveOpen is true, so disposing the writer leaves the stream open for the reply and
            // for later exchanges on the same connection.
            using (var binaryWriter = new BinaryWriter(tcpContext.MainStream, Encoding.UTF8, true))
            {
                binaryWriter.Write(packet);
            }
            LogCommandData(LoggerConstants.WriteEnded, packet, tcpContext);
        }
        protected virtual byte[] ReadPacket(ITcpContext tcpContext)
        {
            LogTcpContext(LoggerConstants.ReadStarted, tcpContext);

            ThrowIfCanceled(tcpContext);
            using var binaryReader = new BinaryReader(tcpContext.MainStream, Encoding.UTF8, true);
            LogTcpContext(LoggerConstants.ReadWaitForData, tcpContext);
            // SpinUntil returns true when data is waiting or cancellation has been requested, and
            // false only when the wait expires. The ThrowIfCanceled calls that follow tell the two
            // true cases apart.
            var skipRead = SpinWait.SpinUntil(() => tcpContext.NetworkStream.DataAvailable || tcpContext.CancellationToken.IsCancellationRequested, tcpContext.TimeOut ?? Timeout);

            if (skipRead)
            {
                ThrowIfCanceled(tcpContext);
                // ReadBytes waits for PacketSize bytes and can return fewer if the stream ends;
                // IsSuccess then rejects the short reply by its length.
                var resultData = binaryReader.ReadBytes(PacketSize);
                // A reply made entirely of zero bytes, or an empty read at end of stream, is not
                // returned and falls through to the null below.
                if (resultData.Any(x => x != 0))
                {
                    LogCommandData(LoggerConstants.ReadEnded, resultData, tcpContext);
                    return resultData;
                }
            }
            else
            {
                ThrowIfCanceled(tcpContext);
                throw new TimeoutException(ErrorResource.DataTimeout);
            }

            return null;
        }

        /// <summary>
        /// Builds a login packet from the context's PacketInfo and places the password bytes at the
        /// start of the data field. When GetPasswordData returns null, four 0xFF bytes are used;
        /// the remaining data bytes stay zero.
        /// </summary>
        protected virtual byte[] LoginCommand(ITcpContext context)
        {
            var packet = BuildPacket(ControllerCommands.Login, context.PacketInfo);
            SetData(ref packet, context.PacketInfo.GetPasswordData() ?? new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
            return ReadWritePacket(context, packet);
        }

        /// <summary>
        /// Closes a still-connected client before throwing, so a cancelled command does not leave
        /// the socket open while the exception unwinds.
        /// </summary>
        protected virtual void ThrowIfCanceled(ITcpContext context)
        {
            if (context.CancellationToken.IsCancellationRequested)
            {
                if (context.TcpClient is { Connected: true })
                {
                    LogTcpContext(LoggerConstants.Disconnected, context);
                    context.TcpClient.Close();
                }
                context.CancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Action labels and the shared prefix passed to the logger, so the events of a command can
        /// be followed by name.
        /// </summary>
        protected class LoggerConstants
        {
            public const string Prefix = "Command execution";
            public const string SetData = "SET_DATA";
            public const string SetFullPacket = "SET_FULL_PACKET";
            public const string GetFullPacket = "GET_FULL_PACKET";
            public const string GetRawData = "GET_RAW_DATA";
            public const string Started = "STARTED";
            public const string Ended = "ENDED";
            public const string Canceled = "CANCELED";
            public const string Timeout = "TIMEOUT";
            public const string SocketError = "SOCKET_ERROR";
            public const string UnknownError = "UNKNOWN_ERROR";
            public const string PacketTransfer = "PACKET_TRANSFER";
            public const string Connected = "CONNECTED";
            public const string ConnectInitiated = "CONNECT_INITIATED";
            public const string Disconnected = "DISCONNECTED";
            public const string WriteStarted = "WRITE_STARTED";
            public const string WriteEnded = "WRITE_ENDED";
            public const string ReadStarted = "READ_STARTED";
            public const string ReadWaitForData = "READ_WAIT_FOR_DATA";
            public const string ReadEnded = "READ_ENDED";
        }
    }
}
