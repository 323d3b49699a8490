/*
 * Stores tracks as arrays of segments and solves the circle an arc segment follows, treating the
 * arc's start as the origin and p3 as its end, from the heading the previous piece ends with.
 */
using Zalvinix.Common.Maths;
using UnityEngine;

namespace Zalvinix.Common.TrackDrawer
{
    [System.Serializable]
    public class TrackData
    {
        /// <summary>
        /// Tracks edit color
        /// </summary>
        [SerializeField, HideInInspector]
        public Color color = Color.magenta;

        /// <summary>
        /// 用来存储每一段线段
        /// </summary>
        [SerializeField, HideInInspector]
        public SegmentData[] segments;

        /// <summary>
        /// Fails when the index is 0 or out of range, the piece isn't an arc, the heading is zero
        /// or no center is found; angle is the sweep in degrees, 0 to 360.
        /// </summary>
        public bool GetArcData(int segmentIndex, out Vector3 center, out Vector3 normal, out float angle, out Vector3 outDir)
        {
            center = Vector3.zero;
            normal = Vector3.zero;
            angle = 0;
            outDir = Vector3.zero;

            if (segments == null || segmentIndex <= 0 || segmentIndex >= segments.Length)
            {
                return false;
            }

            var currentSegment = segments[segmentIndex];
            if (currentSegment.segmentType != eSegmentType.Arc)
            {
                return false;
            }

            Vector3 dir = Vector3.zero; // 上一段结尾的朝向
            var last = segments[segmentIndex - 1];
            // Index 1 is checked first, so segment 0 always yields -p2, whatever its type.
            if(segmentIndex == 1 || last.segmentType == eSegmentType.Bezier)
            {
                dir = -last.p2;
            }
            else if(last.segmentType == eSegmentType.Segment)
            {
                dir = last.p3;
            }
            else if(last.segmentType == eSegmentType.Arc)
            {
                // A run of arcs recurses back to the nearest other piece; a failed one leaves dir
                // zero.
                GetArcData(segmentIndex - 1, out _, out _, out _, out dir);
            }

            if (dir.sqrMagnitude <= 0f)
            {
                return false;
            }

            normal = Vector3.Cross(dir, currentSegment.p3);  // 弧线所在的面

            // Center c solves 2p3·c = |p3|² (equidistant from origin and p3), dir·c = 0 and
            // normal·c = 0; e.g. dir (0,0,1) and p3 (1,0,1) give normal (0,1,0) and center
            // (1,0,0).
            var ans = EquationCalc.CalcRoots(new double[]{
                2 * currentSegment.p3.x, 2 * currentSegment.p3.y, 2 * currentSegment.p3.z, currentSegment.p3.sqrMagnitude,
                dir.x, dir.y, dir.z, 0,
                normal.x, normal.y, normal.z, 0
            });

            if (ans == null)
            {
                return false;
            }

            center = new Vector3((float)ans[0], (float)ans[1], (float)ans[2]);
            Vector3 enterDir = Vector3.Cross(normal, currentSegment.p3 - center);
            // Angle caps at 180; in the example the exit tangent (1,0,0) gives 90.
            angle = Vector3.Angle(dir, enterDir);
            outDir = enterDir;

            // A reversed turn means the sweep passed 180, so a reading of 90 becomes 270.
            if (Vector3.Dot(Vector3.Cross(dir, enterDir), normal) < 0)
            {
                //方向不对取反
                angle = 360 - angle;
            }

            return true;
        }
    }

    public class TracksData : ScriptableObject
    {
        /// <summary>
        /// 用来存储每一段数据
        /// </summary>
        [SerializeField, HideInInspector]
        public TrackData[] tracks;
    }
}
