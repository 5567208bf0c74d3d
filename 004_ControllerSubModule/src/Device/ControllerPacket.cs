using System.Text;

namespace ControllerSubModule.Device
{
    /// <summary>
    /// Where a command goes (host, port, controller serial, RS-485 master) and how it logs in.
    /// </summary>
    public class ControllerPacket
    {
        public ControllerPacket()
        {
        }

        public ControllerPacket(string ip, int port, string password, uint serialNumber, bool protocol485, uint masterSerialNumber)
        {
            HostName = ip;
            Port = port;
            Password = password;
            Recipient = serialNumber;
            Protocol485 = protocol485;
            Protocol485Recipient = masterSerialNumber;
        }

        public string HostName { get; set; }
        public int Port { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// The app's cloud access key; 0 until the app is registered in the cloud.
        /// </summary>
        public uint Sender { get; set; }

        /// <summary>
        /// The controller's serial number.
        /// </summary>
        public uint Recipient { get; set; }

        public bool Protocol485 { get; set; }

        /// <summary>
        /// The serial number of the master that relays to this controller on the RS-485 bus.
        /// </summary>
        public uint Protocol485Recipient { get; set; }

        public int EncryptionKeyIndex { get; set; }

        /// <summary>
        /// The LOGIN data: the access-point password as ASCII bytes, or null while none is set.
        /// </summary>
        public byte[] GetPasswordData()
        {
            return string.IsNullOrEmpty(Password) ? null : Encoding.ASCII.GetBytes(Password);
        }

        public override string ToString()
        {
            return $"{HostName}:{Port} S:{Sender} R:{Recipient} 485:{Protocol485}/{Protocol485Recipient} K:{EncryptionKeyIndex}";
        }
    }

    public class ControllerPacket<T> : ControllerPacket
    {
        public ControllerPacket(T data, string ip, int port, string password, uint serialNumber, bool protocol485, uint masterSerialNumber)
            : base(ip, port, password, serialNumber, protocol485, masterSerialNumber)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
