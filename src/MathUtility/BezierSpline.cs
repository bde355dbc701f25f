/*
 * Builds a smooth curve through a list of anchor positions and samples it into polyline points.
 * SetPoints stores each anchor with both handles on the anchor, then recomputes the handles of
 * nearby anchors so each segment is a cubic Bézier whose inner control points follow the
 * neighbouring anchors. GetSegmentedPoints and GetSegmentedPoints_t choose a sample count per
 * segment from GetBezierSegmentLength and evaluate GetBezierPos. BezierSplineRenderer feeds the
 * flat result into a LineRenderer. With fewer than two anchors, both samplers return nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/*** 60 曲线The *****/
//UnityEditor 中去看 （好像没有用到）
namespace MathUtility
{
    public class BezierSpline
    {
        /// <summary>
        /// Anchors in curve order; entries are edited in place, and segment i uses pos and forw of
        /// entry i with back and pos of entry i+1.
        /// </summary>
        List<BezierPoint> m_kPoints = new List<BezierPoint>();

        public BezierSpline()
        {
        }

        //60 控制点
        public void SetPoints(Vector3[] points)
        {
            m_kPoints.Clear();
            for (int i = 0, iLength = points.Length; i < iLength; i++)
            {
                // New anchors start with both handles on the anchor; the last anchor is treated as
                // an end point until another follows it.
                BezierPoint kPoint = new BezierPoint();
                kPoint.pos = points[i];
                kPoint.back = points[i];
                kPoint.forw = points[i];

                m_kPoints.Add(kPoint);
                BezierCorrection(i);        //让开始 与 i-1 ，与 i ，与i+1 ，与 i+2 进行矫正，形成控制点。
            }
        }

        //61 v 每间隔 segmentLength 的位置的坐标点
        public Vector3[] GetSegmentedPoints(float segmentLength, float t = 1f)
        {
            List<Vector3> renderPoints = new List<Vector3>();

            for (int i = 0, iLength = m_kPoints.Count; i < iLength - 1; i++)        //i 循环每段长度 ，每二个端点循环叫一段
            {
                // A squared-chord sum of 9.7 with segmentLength 2 gives (int)(10.2 / 2) = 5 steps.
                int count = (int) (( GetBezierSegmentLength(i, t) + 0.5f ) / segmentLength);
                if(count == 0)
                {
                    count = 1;  //至少拿二个点
                }
                for (int j = 0; j <= count; j++)
                {
                    
                    // Only the last segment keeps its t = 1 sample, since the next segment's t = 0
                    // is the same anchor; three anchors with counts 2 and 3 yield six points.
                    if (i != iLength - 2 && j == count)     //如果大于 segments数，退出。 (长度越长deltaSegment越小，去第一段时count = 10)
                    {
                        break;
                    }
                    float deltaSegment = (float)j / (float)count;
                    Vector3 chaPos = GetBezierPos(m_kPoints, i, deltaSegment);  //i = 0（控制点） , deltaSegment 这一段中间段的区域。
                    renderPoints.Add(chaPos);
                }
            }



            return renderPoints.ToArray();
        }


        //62 v 获得每段段基于总长度 的坐标点
        public List<List<Vector3>> GetSegmentedPoints_t(float segmentLength, float t = 1f)
        {
            List<List<Vector3>> segments = new List<List<Vector3>>();
            // Both values are square-rooted first: a sum of 15.5 with segmentLength 4 gives
            // sqrt(16) / sqrt(4) = 2 steps.
            segmentLength = Mathf.Sqrt(segmentLength);
            for (int i = 0, iLength = m_kPoints.Count; i < iLength - 1; i++)
            {
                List<Vector3> renderPoints = new List<Vector3>();
                float aLength = Mathf.Sqrt(GetBezierSegmentLength(i, t) + 0.5f);   //获得长度

                int count = (int)(aLength / segmentLength);
                if (count == 0)
                {
                    count = 1;  //至少拿二个点
                }
                for (int j = 0; j <= count; j++)
                {
                    if (i != iLength - 2 && j == count)     //如果大于 segments数，退出。 (长度越长deltaSegment越小，去第一段时count = 10)
                    {
                        break;
                    }
                    float deltaSegment = (float)j / (float)count;
                    Vector3 chaPos = GetBezierPos(m_kPoints, i, deltaSegment);  //i = 0（控制点） , deltaSegment 这一段中间段的区域。
                    renderPoints.Add(chaPos);
                }

                segments.Add(renderPoints);
            }
            return segments;
        }



        /// <summary>
        /// just play .Correct the points's control points. there are some Bulge in it.
        /// </summary>
        /// <param name="points">the Bezier points array</param>
        /// <param name="index">Bezier curve index.Correct the curve or the Point at this index</param>
        void BezierAnglesCorrection(List<BezierPoint> points, int index)
        {
            // Indices outside the list return early, so BezierCorrection may pass neighbours that
            // don't exist.
            int maxIndex = points.Count - 1;

            if(index < 0 || index > maxIndex)
            {
                return;
            }
            Vector3 pos = points[index].pos;
            Vector3 control0 = points[index].back;
            Vector3 control1 = points[index].forw;      

            if (index == 0) //beging pos has no back control point.just one control point.
            {
                control0 = pos;
                if (maxIndex == 1)  //conut == 2
                {
                    Vector3 nextPointPos = points[index + 1].pos;
                    // With two anchors the handle sits a third of the way to the next one: from
                    // (0,0,0) towards (3,0,0) it lands at (1,0,0).
                    control1 = pos + (nextPointPos - pos) / 3.0f;    // P1(0+(400-0)/3 400+(500-400)/3)
                }
                else if (maxIndex > 0)
                {
                    Vector3 nextPointPos = points[index + 1].pos;
                    Vector3 nextPointBackPos = points[index + 1].back;
                    float distance1 = (nextPointBackPos - pos).magnitude;
                    float distance2 = (nextPointPos - pos).magnitude;

                    // The divisor makes the handle's distance from pos equal distance2 / 3, aimed
                    // at the next anchor's back handle.
                    control1 = pos + (nextPointBackPos - pos) / (distance1 / distance2 * 3.0f);
                }
            }

            if (index == maxIndex)    //end points has no forw control point.just one cotrol point.
            {
                control1 = pos;
                if (index > 0)
                {
                    Vector3 preBackPos = points[index - 1].pos;
                    Vector3 preForwPos = points[index - 1].forw;
                    float distance1 = (preForwPos - pos).magnitude;
                    float distance2 = (preBackPos - pos).magnitude;

                    if (distance1 > 0.000001f && distance2 > 0.000001f)
                    {
                        // Mirrors the start case: the handle aims at the previous forw handle, one
                        // third of the distance to the previous anchor.
                        control0 = pos + (preForwPos - pos) / (distance1 / distance2 * 3.0f);
                    }
                    else
                    {
                        control0 = pos;
                    }
                }
            }

            if (1 <= index && index <= maxIndex - 1)
            {
                Vector3 preBackPos = points[index - 1].pos;
                Vector3 nextForwPos = points[index + 1].pos;

                float distanceTotal = (nextForwPos - preBackPos).magnitude;
                float distancePre = (preBackPos - pos).magnitude;
                float distanceBack = (nextForwPos - pos).magnitude;

                // Both handles are parallel to prev-to-next, keeping the curve smooth here: prev
                // (0,0,0), pos (3,0,0), next (6,0,0) give back (2,0,0) and forw (4,0,0).
                control0 = pos + (preBackPos - nextForwPos) * (distancePre / distanceTotal / 3.0f);
                control1 = pos + (nextForwPos - preBackPos) * (distanceBack / distanceTotal / 3.0f);
            }

            points[index].back = control0;
            points[index].forw = control1;
        }

        /// <summary>
        /// function to corrct control point when a anchor point is changed.
        /// </summary>
        /// <param name="index"></param>
        void BezierCorrection(int index)
        {
            // Order matters: index-1 is updated before index reads its forw, and index-2 runs
            // after index-1 so a start anchor reads its successor's new back handle.
            BezierAnglesCorrection(m_kPoints, index - 1);
            BezierAnglesCorrection(m_kPoints, index);
            BezierAnglesCorrection(m_kPoints, index + 1);

            BezierAnglesCorrection(m_kPoints, index - 2);
            BezierAnglesCorrection(m_kPoints, index + 2);
        }

        Vector3 GetBezierPos(List<BezierPoint> points, int index, float t)
        {
            // Cubic Bernstein form; t = 0 returns anchor index, t = 1 returns anchor index+1, and
            // index must be below Count - 1.
            return points[index].pos * ((1.0f - t) * (1.0f - t) * (1.0f - t))
                + points[index].forw * (3 * t * (1.0f - t) * (1.0f - t))
                + points[index + 1].back * (3 * t * t * (1.0f - t))
                + points[index + 1].pos * (t * t * t);
        }

        public float GetBezierSegmentLength(int index, float t)       //获得一段bez曲线的长度
        {
            int segCount = (int)(t * 20f) + 1;
            float length = 0.0f;

            for( int i = 0; i < segCount; i++ )
            {
                // Sums squared chord lengths over 20·t+1 chords, so doubling a straight segment's
                // size multiplies the result by four.
                length+= (GetBezierPos(m_kPoints, index, t * i / segCount) - GetBezierPos(m_kPoints, index, t * ((float)i / (float)segCount + 1.0f / segCount))).sqrMagnitude;
            }

            return length;
        }

    }


    //62 画出线条
    class BezierSplineRenderer : MonoBehaviour
    {
        LineRenderer m_kRenderer;

        /// <summary>
        /// The LineRenderer is added on the first call and reused; only its start width is set.
        /// </summary>
        public void SetSpline(BezierSpline spline, float segmentLength, float width)
        {
            Vector3[] points = spline.GetSegmentedPoints(segmentLength);

            if (m_kRenderer == null)
            {
                m_kRenderer = gameObject.AddComponent<LineRenderer>();
            }

            m_kRenderer.startWidth = width;
            m_kRenderer.positionCount = points.Length;        //线条定点数
            m_kRenderer.SetPositions(points);
        }
        
    }
}
