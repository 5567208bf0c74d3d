/*
 * Hands out a connection of type T, with sync and async forms for both getting and resetting it.
 */
using System.Threading.Tasks;

namespace ControllerApp.Interfaces.SqLite
{
    public interface ISqLiteProvider<T>
    {
        T GetConnection();
        ValueTask<T> GetConnectionAsync();
        void ResetConnection();
        ValueTask ResetConnectionAsync();
    }
}
