/*
 * Moves a Transform by setting its parent-relative local position to each applied vector; nothing
 * happens while Target is null.
 */
using UnityEngine;

namespace Zalvinix.Common.Tween
{
    public class PositionTweener : TweenerBase<PositionTweener, Vector3, Vector3Tween>
    {
        public Transform Target { get; set; }

        protected override void OnApply(Vector3 value)
        {
            if (Target != null)
            {
                Target.localPosition = value;
            }
        }

        protected override void OnClear()
        {
            Target = null;
        }
    }
}
