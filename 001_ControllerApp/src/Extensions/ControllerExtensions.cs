/*
 * Builds controller packets from a control point view model and converts card codes to and from
 * 6-byte tag buffers. The byte helpers write and read codes in big-endian order whatever the host
 * byte order, and they leave the unused bytes of the tag zeroed.
 */
using System;
using System.Linq;
using ControllerApp.Entities;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerSubModule.Device;

namespace ControllerApp.Extensions
{
    /// <summary>
    /// Controller helper methods
    /// </summary>
    public static class ControllerExtensions
    {
        /// <summary>
        /// True for every connection mode except Router.
        /// </summary>
        public static bool ShouldHideSsid(this ConnectionMode connectionMode) => connectionMode != ConnectionMode.Router;

        public static ControllerPacket GetPacketFromControlPoint(this ControlPointVm controlPoint, IAppSettingsService appSettings)
        {
            (string ip, int port) = controlPoint.GetControlPointAddress(appSettings);
            // A null master serial number is sent as 0.
            return new ControllerPacket(ip: ip,
                port: port,
                password: controlPoint.ApPassword,
                serialNumber: controlPoint.SerialNumber,
                protocol485: controlPoint.Protocol485,
                masterSerialNumber: controlPoint.MasterSerialNumber ?? 0);
        }

        /// <summary>
        /// Same fields as the non-generic overload, with the payload added to the packet.
        /// </summary>
        public static ControllerPacket<T> GetPacketFromControlPoint<T>(this ControlPointVm controlPoint, T data, IAppSettingsService appSettings)
        {
            (string ip, int port) = controlPoint.GetControlPointAddress(appSettings);
            return new ControllerPacket<T>(data,
                ip: ip,
                port: port,
                password: controlPoint.ApPassword,
                serialNumber: controlPoint.SerialNumber,
                protocol485: controlPoint.Protocol485,
                masterSerialNumber: controlPoint.MasterSerialNumber ?? 0);
        }

        #region ByteHelpers

        /// <summary>
        /// The 4 code bytes go big-endian into offsets 0 to 3, and offsets 4 and 5 stay zero; for
        /// example 0x01020304 gives 01 02 03 04 00 00.
        /// </summary>
        public static Byte[] GetCardBytes(this uint cardCode)
        {
            Byte[] tagBytes = new Byte[6];
            byte[] code = BitConverter.GetBytes(cardCode);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(code);
            Buffer.BlockCopy(src: code, srcOffset: 0, dst: tagBytes, dstOffset: 0, count: code.Length);
            return tagBytes;
        }

        /// <summary>
        /// Reads only the first 4 bytes as big-endian and reverses the layout of GetCardBytes; an
        /// array shorter than 4 bytes makes ToUInt32 throw.
        /// </summary>
        public static UInt32 GetCardNumber(this Byte[] cardBytes)
        {
            byte[] reversedCode = cardBytes.Take(4).ToArray();
            if (BitConverter.IsLittleEndian)
                Array.Reverse(reversedCode);
            return BitConverter.ToUInt32(reversedCode, 0);
        }

        /// <summary>
        /// The facility byte goes to offset 1 and the 16-bit code big-endian to offsets 2 and 3,
        /// and the other bytes are zero; for example facility 0x0A with code 0x1234 gives 00 0A 12
        /// 34 00 00.
        /// </summary>
        public static Byte[] GetWiegand26Bytes(this Byte facility, UInt16 cardCode)
        {
            Byte[] tagBytes = new Byte[6];
            Byte[] arr = new Byte[3];
            byte[] code = BitConverter.GetBytes(cardCode);

            arr[0] = facility;
            if (BitConverter.IsLittleEndian)
                Array.Reverse(code);
            arr[1] = code[0]; arr[2] = code[1];

            Buffer.BlockCopy(src: arr, srcOffset: 0, dst: tagBytes, dstOffset: 1, count: arr.Length);
            return tagBytes;
        }

        #endregion
    }
}
