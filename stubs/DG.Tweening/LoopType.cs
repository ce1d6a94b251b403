// Stand-in for DOTween (DG.Tweening.LoopType): written from this game's callers.
namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo,
    }
}
