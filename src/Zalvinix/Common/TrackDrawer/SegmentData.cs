/*
 * Defines one serializable piece of a track: a straight, arc or Bezier piece whose points p1 to p3
 * are read by TrackData, plus speed settings and event names.
 */
using System;
using UnityEngine;

namespace Zalvinix.Common.TrackDrawer
{
    [Serializable]
    public struct SegmentData
    {
        public eSegmentType segmentType;

        public Vector3 p1;
        public Vector3 p2;
        public Vector3 p3;

        public eSpeedControl speedControl;
        public float speed;
        public float duration;
        public string[] events;

        /// <summary>
        /// The factories set only the type and points; speedControl, speed and duration keep their
        /// defaults and events stays null.
        /// </summary>
        public static SegmentData GetSegment(Vector3 p3)
        {
            return new SegmentData() { segmentType = eSegmentType.Segment, p3 = p3 };
        }

        public static SegmentData GetArc(Vector3 p3)
        {
            return new SegmentData() { segmentType = eSegmentType.Arc, p3 = p3 };
        }

        public static SegmentData GetBezier(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            return new SegmentData() { segmentType = eSegmentType.Bezier, p1 = p1, p2 = p2, p3 = p3 };
        }
    }
}
