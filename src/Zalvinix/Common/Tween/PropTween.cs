/*
 * Common base letting tweens be advanced each frame by elapsed time.
 */
namespace Zalvinix.Common.Tween
{
    public abstract class PropTween
    {
        public abstract eUpdateReturn Update(float deltaTime);
    }
}
