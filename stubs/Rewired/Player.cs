// Stand-in for Rewired's Player: buttons and axes read the state the host sets (Rewired is not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        private sealed class ActionState
        {
            public float Axis;
            public bool Pulse;
            public bool JustPressed;
            public float Prev;

            public float Value
            {
                get { return Pulse ? 1f : Axis; }
            }
        }

        private struct EventDelegate
        {
            public Action<InputActionEventData> Callback;
            public InputActionEventType EventType;
        }

        private readonly Dictionary<string, ActionState> _actions = new Dictionary<string, ActionState>();
        private readonly List<EventDelegate> _delegates = new List<EventDelegate>();

        public readonly ControllerHelper controllers;

        internal Player()
        {
            controllers = new ControllerHelper(this);
        }

        public bool GetButton(string actionName)
        {
            return Value(actionName) > 0f;
        }

        public bool GetButtonDown(string actionName)
        {
            ActionState s = Find(actionName);
            return s != null && s.Value > 0f && (s.Prev <= 0f || s.JustPressed);
        }

        public bool GetButtonUp(string actionName)
        {
            ActionState s = Find(actionName);
            return s != null && s.Value <= 0f && s.Prev > 0f;
        }

        public bool GetNegativeButton(string actionName)
        {
            return Value(actionName) < 0f;
        }

        public bool GetNegativeButtonDown(string actionName)
        {
            ActionState s = Find(actionName);
            return s != null && s.Value < 0f && s.Prev >= 0f;
        }

        public bool GetNegativeButtonUp(string actionName)
        {
            ActionState s = Find(actionName);
            return s != null && s.Value >= 0f && s.Prev < 0f;
        }

        public float GetAxisRaw(string actionName)
        {
            return Value(actionName);
        }

        public float GetAxisRawPrev(string actionName)
        {
            ActionState s = Find(actionName);
            return s != null ? s.Prev : 0f;
        }

        /// <summary>
        /// This returns the same raw values as GetAxis2DRaw here, whereas Rewired's version applies
        /// the axis processing, such as sensitivity, that the raw form skips.
        /// </summary>
        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName)
        {
            return new Vector2(Value(xAxisActionName), Value(yAxisActionName));
        }

        public Vector2 GetAxis2DRaw(string xAxisActionName, string yAxisActionName)
        {
            return new Vector2(Value(xAxisActionName), Value(yAxisActionName));
        }

        /// <summary>
        /// updateLoop is ignored and events fire from BeginFrame, whereas Rewired raises them
        /// during the chosen update loop.
        /// </summary>
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType)
        {
            _delegates.Add(new EventDelegate { Callback = callback, EventType = eventType });
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback)
        {
            _delegates.RemoveAll(d => d.Callback == callback);
        }

        // Host handles (stand-in only): a press is down for the next Step; an axis stays until set to 0.
        public void Press(string action)
        {
            ActionState s = Get(action);
            s.Pulse = true;
            s.JustPressed = true;
        }

        public void Release(string action)
        {
            ActionState s = Get(action);
            s.Pulse = false;
            s.JustPressed = false;
            s.Axis = 0f;
        }

        public void SetAxis(string action, float value)
        {
            Get(action).Axis = value;
        }

        // Input events fire at the start of a step, for what changed since the step before.
        internal void BeginFrame()
        {
            foreach (KeyValuePair<string, ActionState> pair in new List<KeyValuePair<string, ActionState>>(_actions))
            {
                Changed(pair.Key, pair.Value.Prev, pair.Value.Value);
            }
        }

        internal void EndFrame()
        {
            foreach (ActionState s in _actions.Values)
            {
                s.Prev = s.Value;
                s.Pulse = false;
                s.JustPressed = false;
            }
        }

        private float Value(string actionName)
        {
            ActionState s = Find(actionName);
            return s != null ? s.Value : 0f;
        }

        private ActionState Find(string actionName)
        {
            ActionState s;
            return actionName != null && _actions.TryGetValue(actionName, out s) ? s : null;
        }

        private ActionState Get(string action)
        {
            if (ReInput.mapping.GetAction(action) == null)
            {
                throw new ArgumentException("Rewired stand-in: no action named '" + action + "'.", nameof(action));
            }
            ActionState s = Find(action);
            if (s == null)
            {
                s = new ActionState();
                _actions[action] = s;
            }
            return s;
        }

        private void Changed(string action, float before, float after)
        {
            if (before > 0f && after <= 0f)
            {
                Fire(action, InputActionEventType.ButtonJustReleased);
            }
            if (before < 0f && after >= 0f)
            {
                Fire(action, InputActionEventType.NegativeButtonJustReleased);
            }
            if (before <= 0f && after > 0f)
            {
                Fire(action, InputActionEventType.ButtonJustPressed);
            }
            if (before >= 0f && after < 0f)
            {
                Fire(action, InputActionEventType.NegativeButtonJustPressed);
            }
        }

        private void Fire(string action, InputActionEventType eventType)
        {
            InputActionEventData data = new InputActionEventData(action);
            foreach (EventDelegate d in _delegates.ToArray())
            {
                if (d.EventType == eventType)
                {
                    d.Callback(data);
                }
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper(Player player)
            {
                Keyboard = new Keyboard(player);
            }

            public Keyboard Keyboard { get; }
        }
    }
}
