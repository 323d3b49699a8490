/*
 * Declares the kinds of track segment and the ways track speed is set.
 */
using UnityEngine;

namespace Zalvinix.Common.TrackDrawer
{
    public enum eSegmentType
    {
        Segment,
        Arc,
        Bezier,
    }

    public enum eSpeedControl
    {
        Undefined,
        ConstantSpeed,
        SpecifiedDuration
    }
}
