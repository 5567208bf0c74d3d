/*
 * Reaches controllers over TCP and records the outcome on their view models.
 * GetControlPointAddress chooses the host and port, GetPacket adds the serial numbers and
 * password, and PingAsync sends Login or Echo through IControllerTcpService, optionally retried
 * with Polly. PingController joins these steps and sets IsBusy, ConnectionState and Error.
 * PingControllers runs it over a list and asks the user whether to continue when any controller is
 * offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Polly;
using Polly.Retry;
using Xamarin.Essentials;
using System.Threading;
using ControllerApp.Models.Controller;
using ControllerApp.Interfaces;
using ControllerSubModule.Device;
using ControllerApp.Interfaces.Storage;
using System.Linq.Expressions;
using ControllerApp.Entities;
using ControllerApp.Models;
using Prism.Services;
using ControllerApp.Resources;

namespace ControllerApp.Extensions
{
    public static class TcpExtensions
    {
        /// <summary>
        /// Search controller and set ConnectionState
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="controllerTcpService"></param>
        /// <param name="settingsService"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="retryCount">number of retries</param>
        /// <returns></returns>
        public static Task<SystemInfoData> PingControllerWithRetry(this ControlPointVm viewModel, IControllerTcpService controllerTcpService, IAppSettingsService settingsService, CancellationToken cancellationToken = default, int retryCount = 3)
        {
            // Differs from PingController only in its default of 3 retries, giving up to four
            // attempts with waits of 2, 4 and 8 seconds between them.
            return viewModel.PingController(controllerTcpService, settingsService, cancellationToken, retryCount);
        }

        /// <summary>
        /// Returns the controller's SystemInfoData, or null when no address is set or the ping is
        /// cancelled or fails. IsBusy is true only while the request runs, and finally clears it
        /// even when an exception is not caught.
        /// </summary>
        public static async Task<SystemInfoData> PingController(this ControlPointVm viewModel, IControllerTcpService controllerTcpService, IAppSettingsService settingsService, CancellationToken cancellationToken = default, int retryCount = 0)
        {
            // Get Address

            (string address, int port) = viewModel.GetControlPointAddress(settingsService);

            // GetControlPointAddress yields (null, 0) for a null view model or settings service,
            // so those cases also return null here.
            if (string.IsNullOrEmpty(address) || port == 0)
                return null;

            try
            {
                viewModel.IsBusy = true;

                SystemInfoData result;

                // Sends Login only when the app and the control point both use the cloud and the
                // point is neither Protocol485 nor in Direct mode; every other case sends Echo.
                if (settingsService.IsCloud && viewModel.IsCloud && viewModel.Protocol485 == false && viewModel.ConnectionModeCode != ConnectionMode.Direct) // если облако.
                {
                    result = await PingAsync(login: true, pack: GetPacket(port, address, viewModel), controllerTcpService, retryCount);
                }
                else
                {
                    result = await PingAsync(login: false, pack: GetPacket(port, address, viewModel), controllerTcpService, retryCount);
                }

                //Connection State

                if (viewModel.ConnectionModeCode == ConnectionMode.Direct && string.IsNullOrEmpty(viewModel.DirectIp) == false)
                {
                    viewModel.ConnectionState = ConnectionState.Direct;
                }
                else
                {
                    if (viewModel.Protocol485 && viewModel.MasterControllerId.HasValue && string.IsNullOrEmpty(viewModel.MasterControllerIp) == false)
                    {
                        viewModel.ConnectionState = ConnectionState.P485;
                    }
                    else
                    {
                        viewModel.ConnectionState = settingsService.IsCloud && viewModel.IsCloud ? ConnectionState.Cloud : ConnectionState.Network;
                    }
                }
                
                return result;
            }
            catch (OperationCanceledException)
            {
            }
            catch (ControllerException ex) when (ex.ErrorCode == -1001)
            {
            }
            catch (ControllerException ex) when (ex.ErrorCode != -1001)
            {
                viewModel.Error = ex;
                viewModel.ConnectionState = ConnectionState.Offline;
            }
            finally
            {
                viewModel.IsBusy = false;
            }

            return null;
        }

        /// <summary>
        /// When retryCount is above zero, Polly retries only on ControllerException, waiting
        /// 2^attempt seconds (2, 4 and 8 for three retries), and rethrows the last failure. When it
        /// is zero the call runs once.
        /// </summary>
        private static async Task<SystemInfoData> PingAsync(bool login, ControllerPacket pack, IControllerTcpService controllerTcpService, int retryCount)
        {
            if (login)
            {
                if (retryCount > 0)
                {
                    return await Policy
                        .Handle<ControllerException>()
                        .WaitAndRetryAsync(retryCount, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                        .ExecuteAsync(() => controllerTcpService.Login(pack));
                }

                return await controllerTcpService.Login(pack);
            }
            else
            {
                if (retryCount > 0)
                {
                    return await Policy
                        .Handle<ControllerException>()
                        .WaitAndRetryAsync(retryCount, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                        .ExecuteAsync(() => controllerTcpService.Echo(pack));
                }

                return await controllerTcpService.Echo(pack);
            }
        }


        /// <summary>
        /// A null MasterSerialNumber sets Protocol485Recipient to 0.
        /// </summary>
        private static ControllerPacket GetPacket(int port, string ipAddress, ControlPointVm viewModel)
        {
            return new ControllerPacket()
            {
                Port = port,
                HostName = ipAddress,
                Recipient = viewModel.SerialNumber,
                Password = viewModel.ApPassword,

                //485
                Protocol485 = viewModel.Protocol485,
                Protocol485Recipient = viewModel.MasterSerialNumber ?? 0
            };
        }

        /// <summary>
        /// Get Controller Port and Address based on connection settings
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="settingsService"></param>
        /// <returns></returns>
        public static (string, int) GetControlPointAddress(this ControlPointVm viewModel, IAppSettingsService settingsService)
        {
            // Returns (null, 0) on null input. Otherwise it returns the first route that matches:
            // Direct mode with a DirectIp, then Protocol485 with a master id and IP, then the
            // cloud when both the app and the point enable it, else ConnectionIp and
            // ConnectionPort.
            if (viewModel is null || settingsService is null)
                return default;

            //Direct устанавливаем подключение напрямую
            if (viewModel.ConnectionModeCode == ConnectionMode.Direct && string.IsNullOrEmpty(viewModel.DirectIp) == false)
            {
                // A Port of 0 falls back to 2777, as does a null MasterControllerPort in the next
                // branch.
                return (viewModel.DirectIp, viewModel.Port == 0 ? 2777 : viewModel.Port);
            }
            else if (viewModel.Protocol485 && viewModel.MasterControllerId.HasValue && string.IsNullOrEmpty(viewModel.MasterControllerIp) == false)
            {
                return (viewModel.MasterControllerIp, viewModel.MasterControllerPort ?? 2777);
            }
            //устанавливаем подключение на основе настроек подключения.
            else if (settingsService.IsCloud && viewModel.IsCloud) // если включено облако 
            {
                return (settingsService.CloudIp, settingsService.CloudPort);
            }
            else // если порт настройки контроллера устройства
            {
                return (viewModel.ConnectionIp, viewModel.ConnectionPort);
            }
        }

        /// <summary>
        /// Pings all points at once, one attempt each with no retries, then names every Offline
        /// point in a single dialog shown on the main thread. Cancel throws
        /// OperationCanceledException and Continue returns normally; a null or empty list does
        /// nothing. A point already Offline whose new ping was cancelled or got -1001 is still
        /// listed.
        /// </summary>
        public static async Task PingControllers(this List<ControlPointVm> controlPoints, IControllerTcpService controllerTcpService, IAppSettingsService settingsService, IPageDialogService pageDialogService)
        {
            if (controlPoints != null && controlPoints.Any())
            {
                List<Task> taskList = new List<Task>(controlPoints.Count);

                foreach (var item in controlPoints)
                    taskList.Add(item.PingController(controllerTcpService, settingsService));

                // An exception not caught inside PingController surfaces here, before the offline
                // check.
                await Task.WhenAll(taskList);

                if (controlPoints.Any(x => x.ConnectionState == ConnectionState.Offline))
                {
                    bool result = await MainThread.InvokeOnMainThreadAsync(() =>
                        pageDialogService.DisplayAlertAsync(AppResource.Waring,
                        string.Join(", ", controlPoints.Where(x => x.ConnectionState == ConnectionState.Offline).Select(x => x.Name)) + " " + AppResource.SpecificControllersUnavailable,
                        AppResource.Continue,
                        AppResource.Cancel));

                    if (result == false)
                    {
                        throw new OperationCanceledException();
                    }
                }
            }
        }

        /// <summary>
        /// IPAddress.TryParse also accepts IPv6 and shortened IPv4 forms. The split and the
        /// per-part byte check therefore also require exactly four dot-separated parts, each from 0
        /// to 255, so a three-part value or a part of 256 returns false.
        /// </summary>
        public static bool ValidateIPv4(this string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString))
                return false;

            if (IPAddress.TryParse(ipString, out _) == false)
                return false;

            string[] splitValues = ipString.Split('.', StringSplitOptions.None);

            if (splitValues.Length != 4)
                return false;

            return splitValues.All(r => byte.TryParse(r, out _));
        }
    }
}
