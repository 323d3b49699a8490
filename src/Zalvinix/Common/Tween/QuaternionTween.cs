/*
 * Tweens rotations with unclamped quaternion interpolation, so t beyond 0..1 extrapolates.
 */
using UnityEngine;
namespace Zalvinix.Common.Tween
{
    public sealed class QuaternionTween : PropTween<Quaternion>
    {
        protected override Quaternion Lerp(Quaternion from, Quaternion to, float t)
        {
            return Quaternion.LerpUnclamped(from, to, t);
        }
    }
}
