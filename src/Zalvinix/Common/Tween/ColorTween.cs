/*
 * Tweens colours with unclamped interpolation, so t outside 0..1 extrapolates.
 */
using UnityEngine;
namespace Zalvinix.Common.Tween
{
    public sealed class ColorTween : PropTween<Color>
    {
        protected override Color Lerp(Color from, Color to, float t)
        {
            return Color.LerpUnclamped(from, to, t);
        }
    }
}
