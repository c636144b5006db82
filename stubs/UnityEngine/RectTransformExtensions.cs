// Stand-in for the RectTransform extension asset (global namespace): positions and sizes of a
// RectTransform in its parent's space.
using UnityEngine;

public enum CoordinateSystem
{
    IgnoreAnchors,
    IgnoreAnchorsAndPivot
}

public static class RectTransformExtensions
{
    /// <summary>IgnoreAnchorsAndPivot: the bottom-left corner in the parent's space; IgnoreAnchors: the pivot's position.</summary>
    public static Vector2 GetPosition(this RectTransform rt, CoordinateSystem coordinateSystem = CoordinateSystem.IgnoreAnchorsAndPivot)
    {
        Vector2 p = rt.localPosition;
        if (coordinateSystem == CoordinateSystem.IgnoreAnchors) return p;
        return new Vector2(p.x - rt.pivot.x * rt.sizeDelta.x, p.y - rt.pivot.y * rt.sizeDelta.y);
    }

    public static void SetPosition(this RectTransform rt, Vector2 position, CoordinateSystem coordinateSystem = CoordinateSystem.IgnoreAnchorsAndPivot)
    {
        if (coordinateSystem == CoordinateSystem.IgnoreAnchorsAndPivot) position += new Vector2(rt.pivot.x * rt.sizeDelta.x, rt.pivot.y * rt.sizeDelta.y);
        rt.localPosition = new Vector3(position.x, position.y, rt.localPosition.z);
    }

    /// <summary>Sets the height; IgnoreAnchorsAndPivot keeps the bottom-left corner in place.</summary>
    public static void SetHeight(this RectTransform rt, float height, CoordinateSystem coordinateSystem = CoordinateSystem.IgnoreAnchorsAndPivot)
    {
        float old = rt.sizeDelta.y;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
        if (coordinateSystem == CoordinateSystem.IgnoreAnchorsAndPivot)
            rt.localPosition += new Vector3(0, rt.pivot.y * (height - old), 0);
    }

    public static RectTransform rectTransform(this Transform t) => t as RectTransform;
}
