/*
 * Turns a Transform through Euler angles in degrees, written to localEulerAngles instead of a
 * quaternion; a null Target makes each step do nothing.
 */
using UnityEngine;

namespace Zalvinix.Common.Tween
{
    public class RotationEulerTweener : TweenerBase<RotationEulerTweener, Vector3, Vector3Tween>
    {
        public Transform Target { get; set; }

        protected override void OnApply(Vector3 value)
        {
            if (Target != null)
            {
                Target.localEulerAngles = value;
            }
        }

        protected override void OnClear()
        {
            Target = null;
        }
    }
}
