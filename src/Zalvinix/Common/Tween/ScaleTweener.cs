/*
 * Resizes a Transform by setting its local scale to each applied vector; while Target is null,
 * each step does nothing.
 */
using UnityEngine;

namespace Zalvinix.Common.Tween
{
    public class ScaleTweener : TweenerBase<ScaleTweener, Vector3, Vector3Tween>
    {
        public Transform Target { get; set; }

        protected override void OnApply(Vector3 value)
        {
            if (Target != null)
            {
                Target.localScale = value;
            }
        }

        protected override void OnClear()
        {
            Target = null;
        }
    }
}
