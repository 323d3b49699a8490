/*
 * Declares enums for tween state, loop mode and a tween update's return.
 */
namespace Zalvinix.Common.Tween
{
    public enum ePropTweenState
    {
        None,
        SpeedControl,
        FixedDuration,
    }

    public enum eLoopType
    {
        Once,
        Back,
        Loop,
        PingPong,
    }

    public enum eUpdateReturn
    {
        Update,
        NoUpdate,
        Finished
    }
}
