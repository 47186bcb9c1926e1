// Stand-in for UnityEngine.Rendering's SortingGroup: it keeps its sorting values (Unity is not available here).
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        private int _sortingOrder;
        private string _sortingLayerName = "Default";

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set { _sortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { return _sortingLayerName; }
            set { _sortingLayerName = value; }
        }
    }
}
