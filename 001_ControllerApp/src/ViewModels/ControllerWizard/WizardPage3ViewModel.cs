/*
 * Collects the static network settings for a network control point: IP address, mask, gateway, DNS
 * and port. InitializeAsync prefills them from the control point. On non-iOS devices whose current
 * WiFi matches the controller's WiFi SSID, it also proposes an address in the phone's subnet,
 * using the stored WiFi snapshot and a free address from ControlPointsService. OnSubmit rejects
 * addresses already used by stored control points, copies the fields into ControlPoint and calls
 * FinishSetup. Controller errors are turned into alerts posted to the main thread.
 */
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerSubModule.Device;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ControllerApp.Interfaces.SqLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;
using ControllerApp.Interfaces.Controller;
using ControllerSubModule.Resources;

namespace ControllerApp.ViewModels.ControllerWizard
{
    public class WizardPage3ViewModel : BaseWizardViewModel
    {
        public WizardPage3ViewModel(
            INavigationService navigationService,
            IAppSettingsService appSettings,
            IControllerTcpService controllerTcp,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            IControlPointService controlPointService,
            IEncryptionService encryptionService,
            IMapper mapper,
            IWebApiService webApiService,
            IWifiService wifiService,
            IEvvirenDbContextFactory dataContext,
            IUserDialogs userDialogs) : base(
            navigationService,
            appSettings,
            controllerTcp,
            eventAggregator,
            pageDialogService,
            encryptionService,
            controlPointService,
            mapper,
            webApiService,
            wifiService,
            dataContext, userDialogs)
        {
        }

        #region Binding

        /// <summary>
        /// These bound fields are all strings. IsModelValid requires IpAddress and Port, and only
        /// Port is parsed, during submit.
        /// </summary>
        private string _ipAddress;

        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "IpAddressReq")]
        public string IpAddress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
        }

        private string _networkMask;

        public string NetworkMask
        {
            get => _networkMask;
            set => SetProperty(ref _networkMask, value);
        }

        private string _gateIp;

        public string GateIp
        {
            get => _gateIp;
            set => SetProperty(ref _gateIp, value);
        }

        private string _dns;

        public string DNS
        {
            get => _dns;
            set => SetProperty(ref _dns, value);
        }

        /// <summary>
        /// Port is kept as text so that an empty field fails the required check; it is converted to
        /// a number only in OnSubmit.
        /// </summary>
        private string _port;

        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "PortReq")]
        public string Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        #endregion



        protected override async void OnSubmit()
        {
            try
            {
                LogMethodStarted();
                // IsBusy is set before validation and cleared in the finally on every path.
                IsBusy = true;

                if (!IsModelValid()) return;
                // Both the entered IP and the controller's DirectIp must be unused. The second is
                // checked only when the first is free.
                var any = await ControlPointsService.IsIpExist(IpAddress);
                if (!any)
                {
                    any = await ControlPointsService.IsIpExist(this.ControlPoint.DirectIp);
                }
                if (any)
                {
                    // The alert is posted to the main thread and not awaited, so the method
                    // returns right after queuing it.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        PageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.IP_already_exist, AppResource.Ok);
                    });
                    return;
                }

                ControlPoint.IpAddress = IpAddress;
                // A port that does not parse, such as "27a7", leaves ControlPoint.Port unchanged.
                if (int.TryParse(Port, out int p))
                {
                    ControlPoint.Port = p;
                }
                ControlPoint.NetworkMask = NetworkMask;
                ControlPoint.GateIp = GateIp;
                ControlPoint.Dns = DNS;
                // The connection endpoint mirrors the entered address and the port now stored on
                // the control point. A failed port parse therefore keeps the previous port for
                // connecting.
                ControlPoint.ConnectionIp = IpAddress;
                ControlPoint.ConnectionPort = this.ControlPoint.Port;
                // The control point is marked as not cloud before FinishSetup runs.
                ControlPoint.IsCloud = false;
                await FinishSetup(ControlPoint);
            }
            catch (ControllerException ex) when (ex.ErrorCode == 10)
            {
                // A ControllerException with error code 10 is shown as the cloud-unavailable
                // message. This filtered catch must stay before the general ControllerException
                // catch, or it would never be reached.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    PageDialogService.DisplayAlertAsync(AppResource.Waring, ErrorResource.CloudUnavailable,
                        AppResource.Ok);
                });
            }
            catch (ControllerException ex)
            {
                // With no control point, the error is dropped without an alert; the finally still
                // clears IsBusy.
                if (this.ControlPoint == null)
                    return;
                // Other controller errors publish ControllerOnlineTaskEnded with the control
                // point, then show an alert. The alert falls back to a generic error text when the
                // message is null.
                this.EventAggregator.GetEvent<ControllerOnlineTaskEnded>().Publish(this.ControlPoint);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    PageDialogService.DisplayAlertAsync(AppResource.Error, ex.Message ?? AppResource.Error,
                        AppResource.Ok);
                });
            }
            catch (NullReferenceException ex)
            {
                // Null reference exceptions are logged only while the view model is not destroyed.
                if (!IsDestroyed)
                {
                    LogError(ex);
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                await base.InitializeAsync(parameters);

                if (ControlPoint != null)
                {
                    IpAddress = ControlPoint.IpAddress;
                    NetworkMask = ControlPoint.NetworkMask;
                    GateIp = ControlPoint.GateIp;
                    DNS = ControlPoint.Dns;
                    // A stored port of 0 is shown as 2777; any other stored port is shown as it
                    // is.
                    Port = ControlPoint.Port == 0
                        ? 2777.ToString()
                        : ControlPoint.Port.ToString();
                }

                // Address suggestions run on every platform except iOS.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    var wifiSettings = this.SettingsService.WifiSettings;
                    if (wifiSettings?.SSID != null)
                    {
                        // Suggestions apply only when the controller's WifiSSID contains the
                        // phone's current SSID, for example "Office" inside "Office-5G".
                        if (!string.IsNullOrEmpty(this.ControlPoint?.WifiSSID) && (this.ControlPoint?.WifiSSID.Contains(wifiSettings.SSID) ?? false))
                        {
                            if (await this.ControlPointsService.Any() == false)
                            {
                                IpAddress = this.GetIp(wifiSettings, 235);
                            }
                            else
                            {
                                // Otherwise ControlPointsService is asked for a free last octet
                                // for this SSID.
                                var freeIp = await ControlPointsService.GetFreeIp(this.ControlPoint.WifiSSID);
                                if (freeIp != null)
                                {
                                    IpAddress = this.GetIp(wifiSettings, freeIp.Value);
                                }
                                else
                                {
                                    var fieldIP = this.GetIp(wifiSettings, 0);
                                    var idx = fieldIP.LastIndexOf(".0", StringComparison.Ordinal);
                                    if (idx > 0)
                                    {
                                        fieldIP = fieldIP.Remove(idx, 2);
                                    }

                                    IpAddress = fieldIP;
                                }
                            }

                            // Mask and gateway come from the phone's WiFi, while DNS and port keep
                            // the control point's values. The return skips the cellular clearing
                            // below.
                            NetworkMask = wifiSettings.IpMask;
                            GateIp = wifiSettings.IpGate;
                            return;
                        }
                    }
                    // On a cellular profile every field is cleared, including the port prefilled
                    // above.
                    if (wifiSettings?.Profile == ConnectionProfile.Cellular)
                    {
                        IpAddress = string.Empty;
                        NetworkMask = string.Empty;
                        GateIp = string.Empty;
                        DNS = string.Empty;
                        Port = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Replaces the fourth byte of the phone's WiFi address with freeIp. In an unchecked
        /// context the byte cast keeps only the low 8 bits, so 300 would become 44. A missing or
        /// unparsable address is logged and produces null.
        /// </summary>
        private string GetIp(WifiSettings wifiSettings, int freeIp)
        {
            try
            {

                LogMethodStarted();
                byte[] addrBytes = IPAddress.Parse(wifiSettings.IpAddress).GetAddressBytes();
                addrBytes[3] = (byte)freeIp;
                return new IPAddress(addrBytes).ToString();
            }
            catch (Exception ex)
            {
                LogError(ex);
                return null;
            }
            finally
            {
                LogMethodEnded();
            }
        }
    }
}
