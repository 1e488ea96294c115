/*
 * Holds screen and camera measurements in static properties that are assigned elsewhere, and
 * derives world-unit sizes from the orthographic camera. The unit methods read cam and
 * screenWidthToHeightRatio, so those must be set before any of them is called.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ScreenSize
{
    public static Camera cam
    {
        get;
        set;
    }

    public static Vector2 screenPixelSize
    {
        get;
        set;
    }
    public static Vector2 screenSpaceCamerasize
    {
        get;
        set;
    }
    public static float screenWidthToHeightRatio
    {
        get;
        set;
    }
    public static float canvasScale
    {
        get;
        set;
    }
    /// <summary>
    /// Shared buffer reused by GetRectWorldSize so each call avoids allocating. GetWorldCorners
    /// fills it as bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    private static Vector3[] corners = new Vector3[4];
    public static float UnitWidth()
    {
        // Example: orthographicSize 5 with ratio 0.5 gives 5 * 2 * 0.5 = 5 world units across.
        return cam.orthographicSize * 2f * screenWidthToHeightRatio;
    }

    public static float UnitHalfWidth()
    {
        return cam.orthographicSize * screenWidthToHeightRatio;
    }

    public static float UnitHeight()
    {
        return cam.orthographicSize * 2;
    }

    public static float UnitToPixelRatio()
    {
        // World units covered by one vertical pixel; e.g. 10 units over 1920 pixels gives about
        // 0.0052.
        return UnitHeight() / screenPixelSize.y;
    }

    public static Vector2 GetRectWorldSize(RectTransform rect)
    {
        rect.GetWorldCorners(corners);
        // Top-right minus bottom-left gives the rect's width and height in world space.
        return new Vector2(corners[2].x - corners[0].x, corners[2].y - corners[0].y);
    }

}
