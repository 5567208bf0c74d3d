/*
 * Records whether the user with a given id is active; the parameterless constructor lets the
 * values be filled in afterwards.
 */
namespace ControllerApp.Models.Controller
{
    public class BlockState
    {
        public BlockState(int userId, bool isActive)
        {
            UserId = userId;
            IsActive = isActive;
        }

        public BlockState() { }

        public int UserId { get; set; }

        public bool IsActive { get; set; }
    }
}
