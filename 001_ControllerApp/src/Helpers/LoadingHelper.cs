/*
 * Shows and hides one shared loading popup and passes percent mode and progress updates to it.
 * Show and hide calls are serialized by a semaphore, and a flag keeps the popup from being pushed
 * twice.
 */
using ControllerApp.Views.Popups;
using Rg.Plugins.Popup.Services;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ControllerApp.Helpers
{
    public static class LoadingHelper
    {
        /// <summary>
        /// Records whether this helper pushed the popup, so repeated show requests do nothing until
        /// a hide resets it.
        /// </summary>
        private static bool _loadingShown = false;
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// A single instance shared by every caller, so percent mode and progress apply to
        /// whichever show is active.
        /// </summary>
        public static readonly LoadingPopup LoadingPage = new LoadingPopup();

        public static async Task ShowHideLoadingPopup(bool isGlobalLoading)
        {
            try
            {
                // Allows one show or hide at a time, so a show and a hide racing each other cannot
                // interleave their push and remove.
                await Semaphore.WaitAsync();
                if (isGlobalLoading)
                {
                    if (_loadingShown)
                    {
                        return;
                    }

                    // Also checks the popup stack, so the popup is not pushed when it is already
                    // shown.
                    if (!PopupNavigation.Instance.PopupStack.Contains(LoadingPage))
                    {
                        await PopupNavigation.Instance.PushAsync(LoadingPage, false);
                        _loadingShown = true;
                    }
                }
                else
                {
                    // The hide path removes the popup and clears the flag, even if no show
                    // happened.
                    await PopupNavigation.Instance.RemovePageAsync(LoadingPage, false);
                    _loadingShown = false;
                }
            }
            catch (System.Exception)
            {
                // default case - popup page can not be shown yet, but not so needed
            }
            finally
            {
                Semaphore.Release();
            }
        }

        public static void SetPercentIndication(bool enabled)
        {
            // The setting stays on the shared popup across later shows until it is changed again.
            LoadingPage.PercentIndication = enabled;
        }

        public static void ProgressUpdated(int progress)
        {
            LoadingPage?.SendProgressUpdated(progress);
        }
    }
}
