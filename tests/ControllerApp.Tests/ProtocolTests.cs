/*
 * Checks the controller wire protocol by running BaseControllerService, through a small subclass
 * that exposes its protected helpers, against a loopback TCP listener. The listener records each
 * 48-byte frame and answers through a function each test supplies. Reply builds answers in the
 * layout the tests rely on: three 0x3C bytes, a four-byte serial and sender pair, a big-endian
 * command at bytes 11-12, status at 14, data from 15 and 0x3E at 47. Each test starts its own
 * listener on a free port, so tests share no socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ControllerSubModule.Device;
using Serilog;
using Xunit;

namespace ControllerApp.Tests
{
    /// <summary>
    /// The frame rules every controller job rests on, through BaseControllerService against a
    /// loopback listener that answers each frame with the given function.
    /// </summary>
    public class ProtocolTests
    {
        /// <summary>
        /// Serial the test packets address; Reply writes the bytes 0x0A to 0x0D at 3-6, so every
        /// reply carries this serial big-endian and Login returns it.
        /// </summary>
        private const uint Serial = 0x0A0B0C0D;

        /// <summary>
        /// Opens the protected members to the tests; the three-second Timeout stops a stalled
        /// exchange from hanging a test.
        /// </summary>
        private sealed class Service : BaseControllerService
        {
            public Service() : base(new LoggerConfiguration().CreateLogger())
            {
                Timeout = TimeSpan.FromSeconds(3);
            }

            /// <summary>
            /// Wraps LastErrorCode, which after a failed reply holds its status byte (3 in the
            /// status test), so tests can assert ErrorCode.
            /// </summary>
            protected override ControllerException GetLastError(ControllerCommands? command = null, bool protocol485Error = false)
                => new ControllerException($"{command} failed", LastErrorCode);

            public Task<string> GetString(ControllerPacket packet, ControllerCommands command) => GetStringData(packet, command);

            public Task SetString(ControllerPacket<string> packet, ControllerCommands command) => SetStringData(packet, command);

            /// <summary>
            /// Sends count WRITE_ALL_USER frames in one session and reads a single reply after the
            /// last one; packetTransfer with packetTransferLength announces the count first, as the
            /// bulk test checks.
            /// </summary>
            public Task<int> Bulk(ControllerPacket packet, int count) => ExecuteSingleCommand(packet, context =>
            {
                for (var i = 0; i < count; i++)
                {
                    WritePacket(context, BuildPacket(ControllerCommands.WRITE_ALL_USER, packet));
                }
                var reply = ReadPacket(context);
                // A failed final reply throws GetLastError instead of returning the count.
                return IsSuccess(reply) ? Task.FromResult(count) : throw GetLastError();
            }, packetTransfer: true, packetTransferLength: count);
        }

        /// <summary>
        /// Serves one connection: each received frame goes to the list, and answer gives the
        /// reply (null: none).
        /// </summary>
        private static (int port, List<byte[]> frames, Task done) Serve(Func<byte[], int, byte[]> answer)
        {
            // Port 0 lets the OS pick a free port, read back from LocalEndpoint at the return.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var frames = new List<byte[]>();
            var done = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                // Stopping after the first accept limits each Serve to one connection.
                listener.Stop();
                var stream = client.GetStream();
                while (true)
                {
                    var frame = new byte[48];
                    var read = 0;
                    // TCP may deliver a frame in pieces, so reads accumulate until all 48 bytes
                    // arrive; a zero-byte read means the client closed, which ends the task.
                    while (read < 48)
                    {
                        var n = await stream.ReadAsync(frame, read, 48 - read);
                        if (n == 0) return;
                        read += n;
                    }
                    frames.Add(frame);
                    // The count passed is 1-based and includes this frame, so n == 1 is the first
                    // frame, the login in these tests.
                    var reply = answer(frame, frames.Count);
                    // A null reply sends nothing, letting tests stay silent on frames the client
                    // does not wait for.
                    if (reply != null) await stream.WriteAsync(reply, 0, 48);
                }
            });
            return (((IPEndPoint)listener.LocalEndpoint).Port, frames, done);
        }

        private static byte[] Reply(byte[] request, byte status = 0, short? command = null, byte[] data = null)
        {
            var reply = new byte[48];
            reply[0] = reply[1] = reply[2] = 0x3C;
            reply[3] = 0x0A; reply[4] = 0x0B; reply[5] = 0x0C; reply[6] = 0x0D;
            // Request bytes 3-6 hold the sender, so the reply echoes it at 7-10 and puts the
            // controller serial at 3-6.
            Array.Copy(request, 3, reply, 7, 4);
            // By default the command is echoed; passing one lets a test send a mismatched command.
            if (command.HasValue)
            {
                reply[11] = (byte)(command.Value >> 8);
                reply[12] = (byte)command.Value;
            }
            else
            {
                reply[11] = request[11];
                reply[12] = request[12];
            }
            reply[14] = status;
            // Data starts at byte 15 and the remaining bytes stay zero, which ends a string read
            // from the reply.
            data?.CopyTo(reply, 15);
            reply[47] = 0x3E;
            return reply;
        }

        /// <summary>
        /// Sender 7 appears in the request as bytes 3-6 = 0, 0, 0, 7.
        /// </summary>
        private static ControllerPacket Packet(int port, string password = "secret1") =>
            new ControllerPacket("127.0.0.1", port, password, Serial, false, 0) { Sender = 7 };

        /// <summary>
        /// Reads the big-endian command code from bytes 11-12.
        /// </summary>
        private static short Command(byte[] frame) => (short)((frame[11] << 8) | frame[12]);

        [Fact]
        public async Task Login_WritesTheFrameLayout_AndReturnsTheControllerSerial()
        {
            var (port, frames, _) = Serve((f, _) => Reply(f));

            var sender = await new Service().Login(Packet(port));

            Assert.Equal(Serial, sender);
            var frame = Assert.Single(frames);
            // Request layout: the start bytes, sender 7 at 3-6, then the serial at 7-10.
            Assert.Equal(new byte[] { 0x3C, 0x3C, 0x3C, 0, 0, 0, 7, 0x0A, 0x0B, 0x0C, 0x0D }, frame.Take(11));
            Assert.Equal((short)ControllerCommands.LOGIN, Command(frame));
            // The login command has two enum spellings, and both must equal the code sent.
            Assert.Equal((short)ControllerCommands.Login, Command(frame));
            // The password goes out as ASCII from byte 15.
            Assert.Equal("secret1", System.Text.Encoding.ASCII.GetString(frame, 15, 7));
            Assert.Equal(0x3E, frame[47]);
        }

        [Fact]
        public async Task Login_WithoutPassword_SendsFourFfBytes()
        {
            var (port, frames, _) = Serve((f, _) => Reply(f));

            await new Service().Login(Packet(port, password: null));

            // A null password becomes four 0xFF bytes followed by a zero.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0 }, frames[0].Skip(15).Take(5));
        }

        [Fact]
        public async Task Command_GoesAfterLogin_AndANonZeroStatusBecomesAControllerExceptionWithThatCode()
        {
            // Login succeeds, then the second frame gets status 3.
            var (port, frames, _) = Serve((f, n) => n == 1 ? Reply(f) : Reply(f, status: 3));

            var ex = await Assert.ThrowsAsync<ControllerException>(() => new Service().GetString(Packet(port), ControllerCommands.GET_SSID));

            Assert.Equal(3, ex.ErrorCode);
            // The command goes out only after a login frame on the same connection.
            Assert.Equal(new short[] { (short)ControllerCommands.LOGIN, (short)ControllerCommands.GET_SSID }, frames.Select(Command));
        }

        [Fact]
        public async Task StringReply_IsReadUpToItsFirstZero()
        {
            // Only frames after login carry data; the zero bytes after "HomeWiFi" end the string.
            var (port, _, _) = Serve((f, n) => Reply(f, data: n == 1 ? null : System.Text.Encoding.ASCII.GetBytes("HomeWiFi")));

            Assert.Equal("HomeWiFi", await new Service().GetString(Packet(port), ControllerCommands.GET_SSID));
        }

        [Fact]
        public async Task StringLongerThanTheDataField_IsRefused_NotSentEmpty()
        {
            var (port, frames, _) = Serve((f, _) => Reply(f));
            // The data field spans bytes 15-46, which is 32 bytes, so 33 characters is one too
            // many.
            var packet = new ControllerPacket<string>(new string('p', 33), "127.0.0.1", port, "secret1", Serial, false, 0) { Sender = 7 };

            await Assert.ThrowsAsync<ControllerException>(() => new Service().SetString(packet, ControllerCommands.SET_PASS));

            // Only the SET_PASS frame is checked; the login before it may still be sent.
            Assert.DoesNotContain(frames, f => Command(f) == (short)ControllerCommands.SET_PASS);
        }

        [Fact]
        public async Task ReplyThatDoesNotEchoTheCommand_Fails()
        {
            // The reply names GET_PASS while the request was GET_SSID, so it must be rejected even
            // with status 0.
            var (port, _, _) = Serve((f, n) => n == 1 ? Reply(f) : Reply(f, command: (short)ControllerCommands.GET_PASS));

            await Assert.ThrowsAsync<ControllerException>(() => new Service().GetString(Packet(port), ControllerCommands.GET_SSID));
        }

        [Fact]
        public async Task BulkWrite_IsAnnouncedByPacketTransferWithItsCount_AndAnsweredOnce()
        {
            // Frames 1 and 2 (login, PacketTransfer) and 5 (the third WRITE_ALL_USER) are
            // answered; 3 and 4 get nothing, so the service must not wait between bulk frames.
            var (port, frames, _) = Serve((f, n) => n <= 2 || n == 5 ? Reply(f) : null);

            Assert.Equal(3, await new Service().Bulk(Packet(port), 3));

            Assert.Equal(new short[]
            {
                (short)ControllerCommands.LOGIN, (short)ControllerCommands.PacketTransfer,
                (short)ControllerCommands.WRITE_ALL_USER, (short)ControllerCommands.WRITE_ALL_USER, (short)ControllerCommands.WRITE_ALL_USER
            }, frames.Select(Command));
            // The announced count 3 is written big-endian at bytes 15-16.
            Assert.Equal(new byte[] { 0, 3 }, frames[1].Skip(15).Take(2));
        }

        [Fact]
        public async Task SilentController_TimesOutWithTheTimeoutCode()
        {
            // Never answers, so the 300 ms timeout has to produce ConnectionTimeout.
            var (port, _, _) = Serve((f, n) => null);
            var service = new Service { Timeout = TimeSpan.FromMilliseconds(300) };

            var ex = await Assert.ThrowsAsync<ControllerException>(() => service.Login(Packet(port)));

            Assert.Equal((int)ControllerExceptionCodes.ConnectionTimeout, ex.ErrorCode);
            Assert.Equal("Data timeouted. Try again.", ex.Message);
        }

        [Fact]
        public async Task NoController_FailsWithAControllerException()
        {
            // Starting and then stopping a listener yields a loopback port nothing listens on, so
            // the connection is refused and the SocketException is kept as the inner exception.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var ex = await Assert.ThrowsAsync<ControllerException>(() => new Service().Login(Packet(port)));

            Assert.IsType<SocketException>(ex.InnerException);
        }
    }
}
