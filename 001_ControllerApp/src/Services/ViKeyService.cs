/*
 * Builds the encrypted package for a ViKey from one stored user key, and deletes ViKeys through
 * the web API. PrepareViKey gathers the key, its owner, the cloud URL, two encryption keys and the
 * control points the owner may use. It then serializes all of this to JSON and encrypts the UTF-8
 * bytes with the static Key and Vector. Deletion is attempted only for keys of ViKey type. The
 * server is told which key to delete by a number read from the key's first four bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Exceptions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerSubModule.Logger;
using ControllerSubModule.ViKey;
using Newtonsoft.Json;
using Serilog;
using XamBasePacket.Bases;
using XamBasePacket.Interfaces.Api;

namespace ControllerApp.Services
{
    public class ViKeyService : IViKeyService
    {
        private readonly IUserKeyService _keyService;
        private readonly IKeyUserService _keyUserService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IEncryptionService _encryptionService;
        private readonly IKeyBindControlPointService _bindService;
        private readonly IControlPointService _controlPointService;
        private readonly ITimeScheduleService _timeSchedule;
        private readonly IWebApiService _webApiService;
        private readonly ILogger _logger;

        public ViKeyService(IUserKeyService keyService, IKeyUserService keyUserService,
                            IAppSettingsService appSettingsService, IEncryptionService encryptionService,
                            IKeyBindControlPointService bindService, IControlPointService controlPointService,
                            ITimeScheduleService timeSchedule, IWebApiService webApiService, ILogger logger)
        {
            _keyService        = keyService;
            _keyUserService    = keyUserService;
            _appSettingsService          = appSettingsService;
            _encryptionService = encryptionService;
            _bindService       = bindService;
            _controlPointService = controlPointService;
            _timeSchedule = timeSchedule;
            _webApiService = webApiService;
            _logger            = logger;
        }

        /// <summary>
        /// Подготовка ключа для Vi
        /// </summary>
        public async Task<byte[]> PrepareViKey(int keyId)
        {
            // A missing key or user returns null and is not treated as an error. Any exception is
            // logged together with the key id and rethrown as ServiceException, with the original
            // exception kept inside.
            try
            {
                var container  = new ViKeyContainer();
                var key        = await _keyService.GetById(keyId);
                if (key == null)
                    return null;

                var keyUser = await _keyUserService.GetFullById(key.KeyUserId);
                if (keyUser == null)
                    return null;

                // The name is the user's name and surname followed by the current local time,
                // formatted as day.month.year hour:minute.
                container.KeyName      = $"{keyUser.Name} {keyUser.Surname} {System.DateTime.Now:dd.MM.yyyy hh:mm}";
                // The key's AdditionalData is sent as the ViKey password, and ValidDue is taken
                // from the user's DateEnd.
                container.ViKeyPassword = key.AdditionalData;
                container.CloudUrl     = _appSettingsService.WebApiUrl;
                container.ValidDue     = keyUser.DateEnd;
                container.DateIssued   = System.DateTime.Now;
                container.RawViKey     = key.RawKey;

                // Both encryption keys go into the container as Base64 text. The whole container
                // is then encrypted with Key and Vector.
                var (encryptionKey1, encryptionKey2) = await _encryptionService.GetViKeyEncryptionKeys();
                container.EncryptionKeys = new ViKeyEncryption
                {
                    Key1 = Convert.ToBase64String(encryptionKey1),
                    Key2 = Convert.ToBase64String(encryptionKey2)
                };

                // ToArray makes a copy, so the stored key bytes are not changed. The key must be
                // at least six bytes long, otherwise an exception is thrown and wrapped. For
                // example, bytes 01 02 03 04 05 06 become 04 03 02 01 05 02.
                var keyData = key.Key.ToArray();
                Array.Reverse(keyData, 0, 4);               // in vi-key first bits is reversed
                keyData[5] = 2;
                container.ViKey = Convert.ToBase64String(keyData);

                //load controllers
                var controlPoints = await GetFormattedControlPoints(keyUser.KeyUserAccessRightsId);

                if (controlPoints != null && controlPoints.Any())
                {
                    foreach (var controlPoint in controlPoints)
                    {
                        // Location is null when a control point has no location set.
                        container.ControlPoints.Add(new ViKeyController
                        {
                            Name               = controlPoint.Name,
                            SerialNumber       = controlPoint.SerialNumber,
                            MasterSerialNumber = controlPoint.MasterSerialNumber,
                            IsProtocol485      = controlPoint.Protocol485,
                            Location           = controlPoint.Location?.Name
                        });
                    }   
                }

                var objStr = JsonConvert.SerializeObject(container);
                var bytes  = System.Text.Encoding.UTF8.GetBytes(objStr);
                // The result is the encrypted UTF-8 JSON of the container, not the JSON itself.
                return _encryptionService.Encrypt(bytes, Key, Vector);
            }
            catch (Exception e)
            {
                _logger.LogError(e, nameof(PrepareViKey), nameof(ViKeyService), $"keyId={keyId}");
                throw new ServiceException(ControllerSubModule.Resources.ErrorResource.UnknownError, e);
            }
        }

        /// <summary>
        /// When the user has an access-rights id, only the control points for those rights are
        /// loaded. When the id is null, the full control point list is loaded.
        /// </summary>
        private async Task<List<ControlPoint>> GetFormattedControlPoints(int? keyUserAccessRightId)
        {
            List<ControlPoint> controlPoints;
            if (keyUserAccessRightId.HasValue)
            {
                controlPoints = await _controlPointService.GetFullByKeyUserAccessId(keyUserAccessRightId.Value, false);
            }
            else
            {
                controlPoints = await _controlPointService.GetFullList(false, true);
            }
            
            return controlPoints;
        }
        
        /// <summary>
        /// Удаление ключа Vi.
        /// </summary>
        public async Task<bool> DeleteViKey(UserKey modelKey)
        {
            // The && short-circuits, so a key that is not a ViKey returns false and the web API is
            // never called.
            return modelKey.Type == UserKeyType.ViKey && await DeleteViKey(modelKey.Key);
        }
        
        /// <summary>
        /// Удаление ключа Vi.
        /// </summary>
        public async Task<bool> DeleteViKey(KeyVm modelKey)
        {
            return modelKey.Type == UserKeyType.ViKey && await DeleteViKey(modelKey.Key);
        }
        
        /// <summary>
        /// Only the first four bytes are read, so a key shorter than that throws. BitConverter uses
        /// the machine's byte order; on a little-endian machine, bytes 01 00 00 00 give 1, which is
        /// sent as "1".
        /// </summary>
        private async Task<bool> DeleteViKey(byte[] key)
        {
            var bytes = new byte[4];
            Array.Copy(key, bytes, 4);
            var numberU = BitConverter.ToUInt32(bytes, 0);
            var result  = await _webApiService.DeleteViKey(numberU.ToString());

            return result.IsSuccess;
        }

        /// <summary>
        /// A null or empty collection returns at once. Keys are processed one at a time, in order.
        /// Each result is thrown away, so a failed delete does not stop the loop, but an exception
        /// does.
        /// </summary>
        public async Task DeleteKeys(ICollection<UserKey> keys)
        {
            if (keys == null || !keys.Any())
                return;

            foreach (var key in keys)
            {
                await DeleteViKey(key);
            }
        }

        // Placeholder values; supply the real package encryption key and vector.
        private static readonly byte[] Vector = new byte[8];
        private static readonly byte[] Key = new byte[32];
    }
}
