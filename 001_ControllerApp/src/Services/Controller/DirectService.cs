/*
 * Joins a controller's own Wi-Fi access point and confirms that the controller answers there.
 * QrCodeDirect checks camera permission, scans a QR code, takes the network name from it and joins
 * that network with the control point's AP password. It then hands off to DirectConnect, which can
 * also be called alone. DirectConnect takes the gateway address as the controller's IP and pings
 * it. Both methods write their results into the passed ControlPointVm, report failures through
 * dialogs or the logger, and return false instead of letting exceptions escape.
 */
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Controller;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerSubModule.Device;
using ControllerSubModule.Logger;
using Prism.Services;
using Serilog;
using System.Threading;
using System.Threading.Tasks;
using XamBasePacket.Helpers;
using Xamarin.Essentials;
using ZXing;
using ECZXing = ControllerSubModule.Resources.ErrorResource;

namespace ControllerApp.Services.Controller
{
    public class DirectService : IDirectService
    {
        private readonly IWifiService _wifiService;
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Not called directly here; it is passed to the PingController extension, which does the
        /// network check.
        /// </summary>
        private readonly IControllerTcpService _controllerTcpService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IBarcodeScannerProvider _barcodeScanner;
        private readonly ILogger _logger;
        public DirectService(IWifiService wifiService,
            IPageDialogService pageDialogService,
            IAppSettingsService appSettingsService,
            IControllerTcpService controllerTcpService,
            IBarcodeScannerProvider barcodeScannerProvider, ILogger logger)
        {
            _barcodeScanner = barcodeScannerProvider;
            _logger = logger;
            _wifiService = wifiService;
            _pageDialogService = pageDialogService;
            _appSettingsService = appSettingsService;
            _controllerTcpService = controllerTcpService;
        }

        /// <summary>
        /// Returns true only when DirectConnect succeeds. A cancelled or empty scan, or a failed
        /// Wi-Fi join, ends in false without a dialog; a failed join only logs its error when one
        /// is present.
        /// </summary>
        public async Task<bool> QrCodeDirect(ControlPointVm controlPoint, CancellationToken token = default)
        {
            try
            {
                var permissionResult = await PermissionsHelper.PermissionsRequest<Permissions.Camera>(new PermissionsHelper.PermissionParameters()
                {
                    ErrorMessage = AppResource.CameraPermissionRequiredTitle,
                    ErrorTitle = AppResource.Waring,
                    PageDialogService = _pageDialogService
                });

                // The helper is given the dialog service and messages, so any prompt for a denied
                // permission is left to it.
                if (!permissionResult)
                    return false;

                var scanner = _barcodeScanner.GetScanner();
                scanner.TopText = AppResource.ControlPamelTitle;
                scanner.BottomText = AppResource.Scan;

                var barcodeResult = await scanner.Scan();

                // Only whether usable text was read is logged, not the scanned content.
                _logger.LogEvent("_barcodeScanner", null, $"Scan result:{barcodeResult != null && !string.IsNullOrEmpty(barcodeResult.Text)}");

                if (barcodeResult != null && !string.IsNullOrEmpty(barcodeResult.Text))
                {
                    var wifiName = GetSsidFromQr(barcodeResult.Text);
                    // An empty name, for example from "WIFI:S:;;", is treated the same as an
                    // unrecognised code.
                    if (!string.IsNullOrEmpty(wifiName))
                    {

                        // The security mode follows the stored password: an empty or null password
                        // joins as Open, and any other value as WPA.
                        var connectResult = await _wifiService.ConnectToWiFi(wifiName, controlPoint.ApPassword,
                            string.IsNullOrEmpty(controlPoint.ApPassword) ? WiFiSecurity.Open : WiFiSecurity.WPA);

                        if (connectResult.IsSuccess)
                        {
                            return await DirectConnect(controlPoint, token);
                        }
                        else if (connectResult.Error != null)
                        {
                            _logger.LogError(connectResult.Error, nameof(_wifiService.ConnectToWiFi));
                        }

                    }
                    else
                    {
                        await _pageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.QRNotRecognized, AppResource.Ok);
                        return false;
                    }
                }
            }

            catch (TaskCanceledException)
            {
                // Here the dialog is awaited on the current context, while DirectConnect posts its
                // dialogs to the main thread.
                await _pageDialogService.DisplayAlertAsync(AppResource.Error, ECZXing.ControllerConnectionFailed, AppResource.Ok);
            }
            catch (ControllerException cex)
            {
                await _pageDialogService.DisplayAlertAsync(AppResource.Waring, cex?.Message ?? AppResource.Error, AppResource.Ok);
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, nameof(QrCodeDirect), nameof(DirectService));
            }
            return false;
        }

        /// <summary>
        /// Assumes the device is already on the controller's network, so the gateway of the current
        /// Wi-Fi is taken as the controller's address.
        /// </summary>
        public async Task<bool> DirectConnect(ControlPointVm controlPoint, CancellationToken token = default)
        {
            try
            {
                var ip = _wifiService.GetGatewayAddress();

                _logger.LogEvent("_wifiService", null, $"DirectIp:{ip}");

                if (!string.IsNullOrEmpty(ip))
                {
                    // Stored before the ping and cleared again if the ping does not reach the
                    // Direct state, so a failed attempt leaves no stale address.
                    controlPoint.DirectIp = ip;

                    var gsn = await controlPoint.PingController(_controllerTcpService, _appSettingsService, token);

                    // Success is judged by the state that PingController leaves on the control
                    // point, not by the value it returns.
                    if (controlPoint.ConnectionState == ConnectionState.Direct)
                    {
                        // The serial number is only overwritten on success.
                        controlPoint.SerialNumber = gsn;
                        return true;
                    }
                    else
                    {
                        // The dialog is queued without waiting, so false is returned before the
                        // user dismisses it.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            _pageDialogService.DisplayAlertAsync(
                                AppResource.Error,
                                ECZXing.DirectConnectionFailed,
                                AppResource.Ok);
                        });

                        controlPoint.DirectIp = null;
                        return false;
                    }
                }

                else
                {
                    // With no gateway address, DirectIp is left as it was and control falls
                    // through to the final return false.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        _pageDialogService.DisplayAlertAsync(
                            AppResource.Error,
                            ECZXing.WiFiNotAvailable,
                            AppResource.Ok);
                    });
                }

            }
            catch (TaskCanceledException)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _pageDialogService.DisplayAlertAsync(AppResource.Error, ECZXing.ControllerConnectionFailed, AppResource.Ok);
                });
            }
            catch (ControllerException ex)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _pageDialogService.DisplayAlertAsync(AppResource.Waring, ex?.Message ?? AppResource.Error, AppResource.Ok);
                });
            }
            catch (System.Exception ex)
            {
                // Other exceptions are only logged, so the caller sees a plain false with no
                // dialog.
                _logger.LogError(ex, nameof(DirectConnect), nameof(DirectService));
            }
            return false;
        }


        /// <summary>
        /// Returns the network name from a code of the form "WIFI:S:&lt;name&gt;;;". For
        /// "WIFI:S:Ctrl01;;", the prefix is removed to give "Ctrl01;;", and the trailing semicolons
        /// are trimmed to give "Ctrl01". Null input, or text that lacks the prefix or the ";;"
        /// ending, gives null.
        /// </summary>
        private string GetSsidFromQr(string qr)
        {
            if (qr == null)
            {
                return null;
            }
            if (qr.StartsWith("WIFI:S:", System.StringComparison.OrdinalIgnoreCase) && qr.EndsWith(";;", System.StringComparison.OrdinalIgnoreCase))
            {
                return qr.Replace("WIFI:S:", "").TrimEnd(';');
            }
            return null;
        }
    }
}
