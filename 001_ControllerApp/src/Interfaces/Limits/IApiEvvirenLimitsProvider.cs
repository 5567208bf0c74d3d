/*
 * Extends the limits provider with a context-factory setter and an Initialize step whose optional
 * LimitsRequest defaults to null.
 */
using System.Threading.Tasks;
using ControllerApp.Interfaces.SqLite;
using ControllerSubModule.Models.Evviren;

namespace ControllerApp.Interfaces.Limits
{
    public interface IApiEvvirenLimitsProvider : IEvvirenLimitsProvider
    {
        void SetContextFactory(IEvvirenDbContextFactory contextFactory);
        Task Initialize(LimitsRequest currentLimits = null);
    }
}
