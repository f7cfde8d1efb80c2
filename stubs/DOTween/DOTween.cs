// Stand-in for the DOTween tweening plug-in (DG.Tweening).
namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, OutBack, InBack, InOutBack, OutBounce, InBounce, InOutBounce, OutElastic, InElastic, InOutElastic, OutExpo, InExpo, InOutExpo }
}
