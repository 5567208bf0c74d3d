using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerSubModule.Device;

namespace ControllerApp.Services
{
    /// <summary>
    /// Each pair is a 32-byte key and an 8-byte vector, kept in secure storage. The controller
    /// keeps the two keys in its key slots: slot 0 the controller key, slot 1 the ViKey key. Data
    /// is enciphered with AES-256 in counter mode, the vector being the first half of the counter
    /// block, so the same call both encrypts and decrypts.
    /// </summary>
    public class EncryptionService : IEncryptionService
    {
        private const int KeyLength = 32;
        private const int VectorLength = 8;

        private const string MainKey1 = nameof(MainKey1);
        private const string MainKey2 = nameof(MainKey2);
        private const string ViKey1 = nameof(ViKey1);
        private const string ViKey2 = nameof(ViKey2);

        private readonly ISecureStorageService _secureStorage;
        private readonly IControllerTcpService _controllerTcpService;

        public EncryptionService(ISecureStorageService secureStorage, IControllerTcpService controllerTcpService)
        {
            _secureStorage = secureStorage;
            _controllerTcpService = controllerTcpService;
        }

        /// <summary>
        /// Only missing keys are generated, so keys already given to controllers and ViKeys stay
        /// valid across starts.
        /// </summary>
        public async Task GenerateEncryptionKeys()
        {
            if (!await _secureStorage.Contains(MainKey1) || !await _secureStorage.Contains(MainKey2))
            {
                await SetBytes(MainKey1, GenerateBytes(KeyLength));
                await SetBytes(MainKey2, GenerateBytes(VectorLength));
            }

            if (!await _secureStorage.Contains(ViKey1) || !await _secureStorage.Contains(ViKey2))
            {
                await SetBytes(ViKey1, GenerateBytes(KeyLength));
                await SetBytes(ViKey2, GenerateBytes(VectorLength));
            }
        }

        public async Task<(byte[] mainKey, byte[] vector)> GetViKeyEncryptionKeys()
        {
            return (await GetBytes(ViKey1), await GetBytes(ViKey2));
        }

        public async Task<(byte[] mainKey, byte[] vector)> GetControllerEncryptionKeys()
        {
            return (await GetBytes(MainKey1), await GetBytes(MainKey2));
        }

        /// <summary>
        /// The controller pair first, then the ViKey pair; SetEncryptionKeys takes them back in the
        /// same order.
        /// </summary>
        public async Task<(byte[] mainKey1, byte[] vector1, byte[] mainKey2, byte[] vector2)> GetAllEncryptionKeys()
        {
            return (await GetBytes(MainKey1), await GetBytes(MainKey2), await GetBytes(ViKey1), await GetBytes(ViKey2));
        }

        /// <summary>
        /// A null value removes that key, and the next GenerateEncryptionKeys makes a new pair.
        /// </summary>
        public async Task SetEncryptionKeys(byte[] mainKey1, byte[] mainKey2, byte[] viKey1, byte[] viKey2)
        {
            await SetBytes(MainKey1, mainKey1);
            await SetBytes(MainKey2, mainKey2);
            await SetBytes(ViKey1, viKey1);
            await SetBytes(ViKey2, viKey2);
        }

        /// <summary>
        /// Sends the controller key and the ViKey key to the controller at the given direct
        /// address, into slots 0 and 1.
        /// </summary>
        public async Task UploadEncryptionKeys(string directIp, ControlPointVm controlPoint)
        {
            var (mainKey, _) = await GetControllerEncryptionKeys();
            var (viKey, _) = await GetViKeyEncryptionKeys();

            await _controllerTcpService.UploadEncryptionKeys(new ControllerPacket<IList<byte[]>>(new List<byte[]> { mainKey, viKey },
                ip: directIp,
                port: controlPoint.Port == 0 ? 2777 : controlPoint.Port,
                password: controlPoint.ApPassword,
                serialNumber: controlPoint.SerialNumber,
                protocol485: false,
                masterSerialNumber: 0));
        }

        /// <summary>
        /// Index 0 uses the controller pair, any other the ViKey pair.
        /// </summary>
        public async Task<byte[]> Encrypt(byte[] data, int index)
        {
            var (key, vector) = index == 0 ? await GetControllerEncryptionKeys() : await GetViKeyEncryptionKeys();
            return Encrypt(data, key, vector);
        }

        public async Task<byte[]> Decrypt(byte[] data, int index)
        {
            var (key, vector) = index == 0 ? await GetControllerEncryptionKeys() : await GetViKeyEncryptionKeys();
            return Decrypt(data, key, vector);
        }

        public byte[] Decrypt(byte[] data, byte[] key, byte[] vector)
        {
            // Counter mode is its own inverse.
            return Encrypt(data, key, vector);
        }

        /// <summary>
        /// The counter block is the vector followed by a big-endian block number starting at 0.
        /// </summary>
        public byte[] Encrypt(byte[] data, byte[] key, byte[] vector)
        {
            using var aes = Aes.Create();
            aes.Key = key;

            var result = new byte[data.Length];
            var counter = new byte[16];
            Array.Copy(vector, counter, Math.Min(vector.Length, VectorLength));

            for (int offset = 0, block = 0; offset < data.Length; offset += 16, block++)
            {
                var blockNumber = BitConverter.GetBytes((long)block);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(blockNumber);
                Array.Copy(blockNumber, 0, counter, 8, 8);

                var keyStream = aes.EncryptEcb(counter, PaddingMode.None);
                for (int i = 0; i < 16 && offset + i < data.Length; i++)
                {
                    result[offset + i] = (byte)(data[offset + i] ^ keyStream[i]);
                }
            }

            return result;
        }

        private static byte[] GenerateBytes(int length)
        {
            using var random = new CryptoRandom();
            var bytes = new byte[length];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)random.Next(0, 256);
            }

            return bytes;
        }

        private async Task<byte[]> GetBytes(string key)
        {
            var value = await _secureStorage.GetAsync<string>(key);
            return string.IsNullOrEmpty(value) ? null : Convert.FromBase64String(value);
        }

        private Task SetBytes(string key, byte[] value)
        {
            return _secureStorage.SetAsync(key, value == null ? null : Convert.ToBase64String(value));
        }
    }
}
