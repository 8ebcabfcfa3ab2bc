/*
 * Tests whether a point lies inside a polygon on the horizontal XZ plane, dropping each
 * transform's height.
 */
using UnityEngine;

public class PlaneArea
{
    public static bool CheckInsidePos(Transform[] pointTrans, Transform checkTrans)
    {
        int length = pointTrans.Length;
        Vector2[] point = new Vector2[length];
        for (int i = 0; i < length; i++)
        {
            point[i] = new Vector2( pointTrans[i].position.x, pointTrans[i].position.z );
        }

        Vector2 target = new Vector2(checkTrans.position.x, checkTrans.position.z);

        return CheckInsidePos(point, target);
    }

    /// <summary>
    /// For each edge, the last wrapping to the first, a positive cross product of the edge and the
    /// vector to the target means outside. Points on an edge count as inside, and an empty array
    /// returns true. As an intersection of half-planes, the test fits only convex polygons whose
    /// vertex order puts the inside on the non-positive side.
    /// </summary>
    public static bool CheckInsidePos(Vector2[] point, Vector2 target)
    {
        int pointMax = point.Length;
        for (int idx = 0; idx < pointMax; idx++)
        {
            Vector2 p1 = point[idx];
            Vector2 p2;
            if (idx == pointMax - 1)
            {
                p2 = point[0];
            }
            else
            {
                p2 = point[idx + 1];
            }

            Vector2 vec = p2 - p1;
            Vector2 tgt = target - p1;

            float cross = Util.Cross(vec, tgt);
            if (cross > 0)
            {
                return false;
            }
        }
        return true;
    }
}
