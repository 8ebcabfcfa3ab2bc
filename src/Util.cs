using UnityEngine;

public static class Util
{
    /// <summary>
    /// The rotation looking along the direction; a zero direction gives no rotation.
    /// </summary>
    public static Quaternion LookRotation(Vector3 direction)
    {
        return Quaternion.LookRotation(direction);
    }

    /// <summary>
    /// The z component of the cross product: positive when b turns counter-clockwise from a.
    /// </summary>
    public static float Cross(Vector2 a, Vector2 b)
    {
        return a.x * b.y - a.y * b.x;
    }

    /// <summary>
    /// Puts the object and everything under it on the layer.
    /// </summary>
    public static void SetLayerInChildren(Transform transform, int layer)
    {
        transform.gameObject.layer = layer;
        foreach (Transform child in transform)
        {
            SetLayerInChildren(child, layer);
        }
    }

    public static void SafeInvoke(System.Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Frees what the last screen left: unused assets, then the managed heap.
    /// </summary>
    public static void GCCollect()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
