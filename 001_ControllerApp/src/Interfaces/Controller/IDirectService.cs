/*
 * Declares two asynchronous operations on a control point, each returning a bool and cancellable
 * through an optional token.
 */
using ControllerApp.Models;
using System.Threading;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces.Controller
{
    public interface IDirectService
    {
        Task<bool> DirectConnect(ControlPointVm controlPoint, CancellationToken token = default);
        Task<bool> QrCodeDirect(ControlPointVm controlPoint, CancellationToken token = default);
    }
}
