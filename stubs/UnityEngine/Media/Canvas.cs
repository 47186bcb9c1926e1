// Stand-in for UnityEngine's Canvas and CanvasGroup: they keep what is set and lay out nothing (Unity is not available here).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        /// <summary>
        /// Does nothing here; in Unity it makes every canvas update its layout and geometry.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;
        private bool _interactable = true;
        private bool _blocksRaycasts = true;
        private bool _ignoreParentGroups;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return _blocksRaycasts; }
            set { _blocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return _ignoreParentGroups; }
            set { _ignoreParentGroups = value; }
        }
    }
}
