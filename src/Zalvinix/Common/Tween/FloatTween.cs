/*
 * Tweens floats with unclamped interpolation; the distance is the absolute difference.
 */
namespace Zalvinix.Common.Tween
{
    public sealed class FloatTween : PropTween<float>
    {
        protected override float GetDistance(float from, float to) => System.Math.Abs(to - from);
        protected override float Lerp(float from, float to, float t) => from + (to - from) * t;
    }
}
