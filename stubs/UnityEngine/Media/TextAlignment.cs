// Stand-in for UnityEngine's TextAlignment enum (Unity is not available here).
namespace UnityEngine
{
    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}
