// Stand-in for Rewired's ReInput entry point (Rewired is not available here).
using System;
using System.Collections.Generic;

namespace Rewired.Utils.Classes
{
    public abstract class CodeHelper
    {
    }
}

namespace Rewired
{
    public static class ReInput
    {
        private static readonly PlayerHelper _players = new PlayerHelper();
        private static readonly ControllerHelper _controllers = new ControllerHelper();
        private static readonly MappingHelper _mapping = new MappingHelper();

        public static PlayerHelper players
        {
            get { return _players; }
        }

        public static ControllerHelper controllers
        {
            get { return _controllers; }
        }

        public static MappingHelper mapping
        {
            get { return _mapping; }
        }

        internal static void BeginFrame()
        {
            foreach (Player player in _players.All)
            {
                player.BeginFrame();
            }
        }

        internal static void EndFrame()
        {
            foreach (Player player in _players.All)
            {
                player.EndFrame();
            }
        }

        internal static void ResetState()
        {
            _players.Clear();
            _controllers.SetLastController(ControllerType.Keyboard);
        }

        public sealed class PlayerHelper : Rewired.Utils.Classes.CodeHelper
        {
            private readonly Dictionary<int, Player> _byId = new Dictionary<int, Player>();

            internal PlayerHelper()
            {
            }

            internal IEnumerable<Player> All
            {
                get { return new List<Player>(_byId.Values); }
            }

            /// <summary>
            /// Any id gets a player, made on its first call, whereas Rewired returns null for an id
            /// that has no player.
            /// </summary>
            public Player GetPlayer(int playerId)
            {
                Player player;
                if (!_byId.TryGetValue(playerId, out player))
                {
                    player = new Player();
                    _byId[playerId] = player;
                }
                return player;
            }

            internal void Clear()
            {
                _byId.Clear();
            }
        }

        public sealed class ControllerHelper : Rewired.Utils.Classes.CodeHelper
        {
            private ControllerType _lastActive = ControllerType.Keyboard;

            internal ControllerHelper()
            {
            }

            /// <summary>
            /// This stays Keyboard until SetLastController changes it, whereas Rewired reports
            /// whichever controller was last used.
            /// </summary>
            public ControllerType GetLastActiveControllerType()
            {
                return _lastActive;
            }

            public void SetLastController(ControllerType type)
            {
                _lastActive = type;
            }
        }

        public sealed class MappingHelper : Rewired.Utils.Classes.CodeHelper
        {
            /// <summary>
            /// The action list is fixed, with ids taken from list position, whereas in Rewired the
            /// actions and their ids come from the project's input setup.
            /// </summary>
            private static readonly string[] _actionNames =
            {
                "Move Horizontal", "Move Vertical", "Mouse Horizontal", "Mouse Vertical", "Mouse Click",
                "Confirm", "ConfirmNoMouse", "Start", "KeyboardStart", "Run", "Drum Left", "Drum Right",
                "Key_RANDOM", "Key_D", "Key_R", "Key_F", "Key_T", "Key_G", "Key_Y", "Key_H", "Key_U", "Key_J", "Key_K"
            };

            private readonly Dictionary<string, InputAction> _byName = new Dictionary<string, InputAction>();
            private readonly Dictionary<int, InputAction> _byId = new Dictionary<int, InputAction>();

            internal MappingHelper()
            {
                for (int i = 0; i < _actionNames.Length; i++)
                {
                    InputAction action = new InputAction(i, _actionNames[i]);
                    _byName[action.name] = action;
                    _byId[action.id] = action;
                }
            }

            public InputAction GetAction(string name)
            {
                InputAction action;
                return name != null && _byName.TryGetValue(name, out action) ? action : null;
            }

            internal InputAction FindAction(int actionId)
            {
                InputAction action;
                return _byId.TryGetValue(actionId, out action) ? action : null;
            }
        }
    }
}
