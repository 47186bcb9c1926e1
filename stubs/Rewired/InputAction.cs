// Stand-in for Rewired's action types and input-event types (Rewired is not available here).
namespace Rewired
{
    public sealed class InputAction
    {
        internal InputAction(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int id { get; }
        public string name { get; }
    }

    /// <summary>
    /// Only the action name is kept here; Rewired's version also carries player and action ids.
    /// </summary>
    public struct InputActionEventData
    {
        internal InputActionEventData(string actionName)
        {
            this.actionName = actionName;
        }

        public string actionName { get; }
    }

    public enum InputActionEventType
    {
        ButtonJustPressed,
        ButtonJustReleased,
        NegativeButtonJustPressed,
        NegativeButtonJustReleased
    }

    public enum UpdateLoopType
    {
        Update
    }
}
