/*
 * Writes each applied Color to a UI Graphic whole, alpha included, so it can recolor and fade at
 * once; an unset Target skips the write.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalvinix.Common.Tween
{
    public class GraphicColorTweener : TweenerBase<GraphicColorTweener, Color, ColorTween>
    {
        public Graphic Target { get; set; }

        protected override void OnApply(Color value)
        {
            if (Target != null)
            {
                Target.color = value;
            }
        }

        protected override void OnClear()
        {
            Target = null;
        }
    }
}
