/*
 * Holds the streams, client, target packet, timeout and cancellation token for one controller
 * connection, plus the settings describing a TCP command. MainStream is the stream to read and
 * write: the network stream, or a BufferedStream over it once IsBuffered is turned on. Set
 * BufferSize before turning buffering on; a later change has no effect until buffering is turned
 * off and on again. Dispose flushes pending buffered bytes while the client is connected but
 * closes neither the stream nor the client.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace ControllerSubModule.Device
{
    public interface ITcpContext : IDisposable
    {
        Stream MainStream { get; }
        NetworkStream NetworkStream { get; }
        TcpClient TcpClient { get; }
        ControllerPacket PacketInfo { get; }
        TimeSpan? TimeOut { get; }
        CancellationToken CancellationToken { get; }
        int BufferSize { get; set; }
        bool IsBuffered { get; set; }
    }

    /// <summary>
    /// One open connection to a controller. Once IsBuffered is set, frames go through a buffer of
    /// BufferSize bytes over the network stream.
    /// </summary>
    public class TcpContext : ITcpContext
    {
        private BufferedStream _bufferedStream;

        public TcpContext(NetworkStream networkStream, TcpClient tcpClient, ControllerPacket packetInfo, TimeSpan timeOut, CancellationToken cancellationToken)
        {
            NetworkStream = networkStream;
            TcpClient = tcpClient;
            PacketInfo = packetInfo;
            TimeOut = timeOut;
            CancellationToken = cancellationToken;
        }

        /// <summary>
        /// The cast lets ?? choose between the BufferedStream and NetworkStream types.
        /// </summary>
        public Stream MainStream => (Stream)_bufferedStream ?? NetworkStream;
        public NetworkStream NetworkStream { get; }
        public TcpClient TcpClient { get; }
        public ControllerPacket PacketInfo { get; }
        public TimeSpan? TimeOut { get; }
        public CancellationToken CancellationToken { get; }
        public int BufferSize { get; set; }

        public bool IsBuffered
        {
            get => _bufferedStream != null;
            set
            {
                // Setting the current value again keeps the existing buffer and any bytes not yet
                // flushed.
                if (value == IsBuffered)
                {
                    return;
                }

                // Flushes before the buffer is replaced or dropped, so bytes already written reach
                // the network in order.
                _bufferedStream?.Flush();
                // A BufferSize of 0 or below becomes 1, since BufferedStream rejects sizes under
                // 1.
                _bufferedStream = value ? new BufferedStream(NetworkStream, Math.Max(BufferSize, 1)) : null;
            }
        }

        public void Dispose()
        {
            // A disconnected client is not flushed, so any bytes left in the buffer are not sent.
            if (TcpClient.Connected)
            {
                _bufferedStream?.Flush();
            }
        }

        public override string ToString()
        {
            return $"Context: {PacketInfo} Buffered:{IsBuffered}/{BufferSize}";
        }
    }

    public class TcpCommandParams<T>
    {
        public ControllerPacket PacketData { get; set; }
        public Func<ITcpContext, Task<T>> Executuion { get; set; }
        public TimeSpan? TimeOut { get; set; }
        public bool PacketTransfer { get; set; }
        public int PacketTransferLength { get; set; } = 1;
        public ControllerCommands? Command { get; set; }
        public bool NoDelay { get; set; }
        public LingerOption LingerOption { get; set; }
        public CancellationToken CancellationToken { get; set; }
    }
}
