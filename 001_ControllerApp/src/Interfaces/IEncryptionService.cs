/*
 * Declares key management and symmetric encryption. Keys are generated or set, read back as
 * key-and-vector pairs, and uploaded to a controller through a direct IP and control point. Bytes
 * are then encrypted or decrypted either asynchronously by an int index or synchronously with an
 * explicit key and vector.
 */
using ControllerApp.Models;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    public interface IEncryptionService
    {
        Task GenerateEncryptionKeys();
        Task<(byte[] mainKey, byte[] vector)> GetViKeyEncryptionKeys();
        Task<(byte[] mainKey, byte[] vector)> GetControllerEncryptionKeys();
        Task<(byte[] mainKey1, byte[] vector1, byte[] mainKey2, byte[] vector2)> GetAllEncryptionKeys();
        Task SetEncryptionKeys(byte[] mainKey1, byte[] mainKey2, byte[] viKey1, byte[] viKey2);
        Task UploadEncryptionKeys(string directIp, ControlPointVm controlPoint);
        Task<byte[]> Encrypt(byte[] data, int index);
        Task<byte[]> Decrypt(byte[] data, int index);
        byte[] Decrypt(byte[] data, byte[] key, byte[] vector);
        byte[] Encrypt(byte[] data, byte[] key, byte[] vector);
    }
}
