// Stand-in for UnityEngine.UI's ScrollRect: scroll positions kept, nothing scrolled (Unity is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        private float _vertical = 1f;
        private float _horizontal;

        public float verticalNormalizedPosition
        {
            get { return _vertical; }
            set { _vertical = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return _horizontal; }
            set { _horizontal = value; }
        }
    }
}
