// Stand-in for DOTween (DG.Tweening.Ease): written from this game's callers.
namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        InOutSine,
    }
}
