/*
 * Supplies the current capacity limit options through a single asynchronous getter.
 */
using System.Threading.Tasks;

namespace ControllerApp.Interfaces.Limits
{
    public interface IEvvirenLimitsProvider
    {
        Task<IEvvirenLimitsOptions> GetAsync();
    }
}
