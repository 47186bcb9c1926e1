// Stand-in for Rewired's controllers (Rewired is not available here).
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public abstract class Controller
    {
        public virtual bool GetButtonDown(int index)
        {
            return false;
        }
    }

    // The game passes an action id as the key index (MG_Interrogate); the stand-in reads that action of its player.
    public sealed class Keyboard : Controller
    {
        private readonly Player _player;

        internal Keyboard(Player player)
        {
            _player = player;
        }

        public override bool GetButtonDown(int index)
        {
            InputAction action = ReInput.mapping.FindAction(index);
            return action != null && _player.GetButtonDown(action.name);
        }
    }
}
