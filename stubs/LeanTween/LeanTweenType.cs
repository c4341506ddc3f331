// Stand-in for LeanTween's LeanTweenType: the easing curves src/ names, plus linear (the default).
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeOutCubic,
    easeOutQuart,
    easeInQuart,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeOutCirc,
    easeOutBack,
    easeOutElastic,
}
