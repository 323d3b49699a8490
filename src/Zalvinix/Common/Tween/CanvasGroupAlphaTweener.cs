/*
 * Sets a CanvasGroup's alpha to each float value applied; while Target is unset, which OnClear
 * causes, OnApply does nothing.
 */
using UnityEngine;

namespace Zalvinix.Common.Tween
{
    public class CanvasGroupAlphaTweener : TweenerBase<CanvasGroupAlphaTweener, float, FloatTween>
    {
        public CanvasGroup Target { get; set; }

        protected override void OnApply(float value)
        {
            if (Target != null)
            {
                Target.alpha = value;
            }
        }

        protected override void OnClear()
        {
            Target = null;
        }
    }
}
