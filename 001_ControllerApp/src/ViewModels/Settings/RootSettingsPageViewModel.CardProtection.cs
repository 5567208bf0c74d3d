using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ControllerApp.Extensions;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerSubModule.Device;

namespace ControllerApp.ViewModels.Settings
{
    public partial class RootSettingsPageViewModel
    {
        /// <summary>
        /// Stores the switch's value and sends it to every stored controller that answers, as the
        /// wizard and the network page do for a single one. Offline controllers are named first,
        /// and cancelling there leaves them, and the rest, unchanged; the stored setting still
        /// applies to controllers set up later.
        /// </summary>
        private async void OnToggleCardProtection()
        {
            try
            {
                LogMethodStarted(nameof(OnToggleCardProtection));
                ShowLoader();

                AppSettingsService.CardProtection = CardCopyProtection;

                var enabled = CardCopyProtection;
                var sent = await Task.Run(async () =>
                {
                    var controlPoints = _mapper.Map<List<ControlPointVm>>(await _controlPointService.GetFullList());

                    await controlPoints.PingControllers(_controllerTcpService, AppSettingsService, PageDialogService);

                    var available = controlPoints.Where(x => x.ConnectionState != ConnectionState.Offline).ToList();

                    await Task.WhenAll(available.Select(x => _controllerTcpService.ToggleProtection(
                        x.GetPacketFromControlPoint(new MasterCardProtection { Enabled = enabled }, AppSettingsService))));

                    return available.Count;
                });

                if (sent > 0)
                {
                    _userDialogs.ShowSuccessToast(AppResource.DataSaved);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ControllerException ex)
            {
                LogError(ex);
                DisplayError(ex.Message);
            }
            catch (Exception ex)
            {
                LogError(ex);
                DisplayError(ControllerSubModule.Resources.ErrorResource.UnknownError);
            }
            finally
            {
                HideLoader();
                LogMethodEnded(nameof(OnToggleCardProtection));
            }
        }
    }
}
