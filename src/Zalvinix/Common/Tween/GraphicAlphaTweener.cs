/*
 * Fades a UI Graphic by changing only the alpha of its color.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Zalvinix.Common.Tween
{
    public class GraphicAlphaTweener : TweenerBase<GraphicAlphaTweener, float, FloatTween>
    {
        public Graphic Target { get; set; }

        protected override void OnApply(float value)
        {
            if (Target != null)
            {
                // Color is a struct, so a copy is edited and then assigned back.
                Color color = Target.color;
                color.a = value;
                Target.color = color;
            }
        }

        protected override void OnClear()
        {
            Target = null;
        }
    }
}
