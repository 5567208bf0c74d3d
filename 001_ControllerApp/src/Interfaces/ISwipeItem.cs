/*
 * Marks an item whose swiped state can be both read and set.
 */
namespace ControllerApp.Interfaces
{
    public interface ISwipeItem
    {
        bool IsSwiped { get; set; }
    }
}
