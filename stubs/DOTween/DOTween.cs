// Stand-in for DOTween (not available here): the game only has `using DG.Tweening;`, so the namespace just has to exist.
namespace DG.Tweening
{
    internal static class DOTweenNamespaceMarker
    {
    }
}
