/*
 * Supplies Euclidean distance, unclamped interpolation and fixed-speed stepping for Vector3
 * tweens.
 */
using UnityEngine;
namespace Zalvinix.Common.Tween
{
    public sealed class Vector3Tween : PropTween<Vector3>
    {
        protected override float GetDistance(Vector3 from, Vector3 to) => Vector3.Distance(from, to);
        protected override Vector3 Lerp(Vector3 from, Vector3 to, float t) => (to - from) * t + from;
        protected override bool SpeedEvaluate(Vector3 current, Vector3 to, float delta, out Vector3 val)
        {
            // Steps delta toward the target; from 0 to 1 with delta 1.5 the dot is -0.5, so it
            // snaps and reports arrival.
            var dir = (to - current).normalized;
            val = current + (dir * delta);
            var dot = Vector3.Dot(to - val, dir);
            if (dot <= 0)
            {
                val = to; return true;
            }
            return false;
        }
    }
}
