// Stand-in for Mono.Android (not served here): Java.Net.InetAddress and NetworkInterface over this machine's own network stack.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Java.Net
{
    /// <summary>
    /// Instances carry only a prefix length; Java's InterfaceAddress also gives the address and
    /// broadcast address, which this stub lacks.
    /// </summary>
    public class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string message, System.Exception innerException) : base(message, innerException) { }
    }

    public class InetAddress : Java.Lang.Object
    {
        private readonly IPAddress _address;

        private InetAddress(IPAddress address)
        {
            _address = address;
        }

        public string HostAddress => _address.ToString();

        public byte[] GetAddress() => _address.GetAddressBytes();

        public static InetAddress GetByAddress(byte[] addr)
        {
            if (addr == null || (addr.Length != 4 && addr.Length != 16))
                throw new UnknownHostException("addr is of illegal length", null);
            return new InetAddress(new IPAddress(addr));
        }

        // An IP literal is taken as it is; a host name is resolved.
        public static InetAddress GetByName(string host)
        {
            if (string.IsNullOrEmpty(host)) return new InetAddress(IPAddress.Loopback);
            if (IPAddress.TryParse(host, out var literal)) return new InetAddress(literal);
            try
            {
                return new InetAddress(Dns.GetHostAddresses(host).First());
            }
            catch (System.Exception e) when (e is SocketException || e is System.InvalidOperationException)
            {
                throw new UnknownHostException(host, e);
            }
        }

        internal IPAddress Address => _address;
    }

    public class InterfaceAddress : Java.Lang.Object
    {
        internal InterfaceAddress(short networkPrefixLength)
        {
            NetworkPrefixLength = networkPrefixLength;
        }

        public short NetworkPrefixLength { get; }
    }

    public class NetworkInterface : Java.Lang.Object
    {
        private NetworkInterface(IList<InterfaceAddress> interfaceAddresses)
        {
            InterfaceAddresses = interfaceAddresses;
        }

        public IList<InterfaceAddress> InterfaceAddresses { get; }

        // The machine's interface that holds the address, or null when none does.
        public static NetworkInterface GetByInetAddress(InetAddress addr)
        {
            foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                var unicast = nic.GetIPProperties().UnicastAddresses;
                if (unicast.Any(u => u.Address.Equals(addr.Address)))
                    return new NetworkInterface(unicast.Select(u => new InterfaceAddress((short)u.PrefixLength)).ToList());
            }
            return null;
        }
    }
}
