// Stand-in for UnityEngine.EventSystems' UIBehaviour, EventSystem and EventTrigger: the current selection, no pointer events (Unity is not available here).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        [NonSerialized] private GameObject _selected;

        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null);
                return _systems.Count > 0 ? _systems[0] : null;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                _systems.Remove(value);
                _systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return _selected != null ? _selected : null; }
        }

        /// <summary>
        /// Only Selectable components on the old and new objects are told, through HandleDeselect
        /// and HandleSelect; Unity sends deselect and select events to every handler on them.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            GameObject previous = currentSelectedGameObject;
            if (previous == selected)
            {
                return;
            }
            _selected = selected;
            if (previous != null)
            {
                foreach (Selectable s in previous.GetComponents<Selectable>())
                {
                    s.HandleDeselect();
                }
            }
            if (selected != null)
            {
                foreach (Selectable s in selected.GetComponents<Selectable>())
                {
                    s.HandleSelect();
                }
            }
        }

        private void OnEnable()
        {
            if (!_systems.Contains(this))
            {
                _systems.Add(this);
            }
        }

        private void OnDisable()
        {
            _systems.Remove(this);
        }
    }

    public class EventTrigger : MonoBehaviour
    {
    }
}
