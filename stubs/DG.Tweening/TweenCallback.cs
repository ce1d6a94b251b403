// Stand-in for DOTween (DG.Tweening.TweenCallback): written from this game's callers.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
