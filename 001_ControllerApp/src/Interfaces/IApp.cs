using System.Threading.Tasks;
using Prism.Navigation;

namespace ControllerApp.Interfaces
{
    /// <summary>
    /// The running application, as reached from view models.
    /// </summary>
    public interface IApp
    {
        Task<INavigationResult> ResolveInitialNavigation();
        Task LogOut();
    }
}
