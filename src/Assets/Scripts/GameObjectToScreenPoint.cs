/*
 * Builds a GUI-space rectangle by projecting corners of the object's renderer bounds through
 * Camera.main, taking the smallest and largest projected x and y, and widening the result by the
 * padding on every side.
 */
using UnityEngine;

// On-screen rectangle (GUI coordinates) that an object's renderer bounds cover, widened by padding.
// allCorners projects all eight corners of the bounds (for objects turned in 3-D), else only min and max.
public class GameObjectToScreenPoint
{
    public Rect Rectangle;

    public GameObjectToScreenPoint(GameObject go) : this(go, 0f, false)
    {
    }

    public GameObjectToScreenPoint(GameObject go, float padding) : this(go, padding, false)
    {
    }

    public GameObjectToScreenPoint(GameObject go, float padding, bool allCorners)
    {
        // The object must have a renderer; its world-space bounds are used.
        Bounds bounds = go.renderer.bounds;
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;
        Vector3[] corners;
        if (allCorners)
        {
            corners = new Vector3[] {
                new Vector3(min.x, min.y, min.z), new Vector3(max.x, min.y, min.z),
                new Vector3(min.x, max.y, min.z), new Vector3(max.x, max.y, min.z),
                new Vector3(min.x, min.y, max.z), new Vector3(max.x, min.y, max.z),
                new Vector3(min.x, max.y, max.z), new Vector3(max.x, max.y, max.z) };
        }
        else
        {
            corners = new Vector3[] { min, max };
        }

        float xMin = Mathf.Infinity, yMin = Mathf.Infinity, xMax = -Mathf.Infinity, yMax = -Mathf.Infinity;
        foreach (Vector3 corner in corners)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(corner);
            // Screen y grows upward and GUI y grows downward, so y is flipped: on a 600-pixel
            // screen, a point at 450 becomes 150.
            float y = Screen.height - p.y;
            if (p.x < xMin) xMin = p.x;
            if (p.x > xMax) xMax = p.x;
            if (y < yMin) yMin = y;
            if (y > yMax) yMax = y;
        }
        // Example: x from 100 to 150 with padding 5 gives an x of 95 and a width of 60.
        Rectangle = new Rect(xMin - padding, yMin - padding, xMax - xMin + 2f * padding, yMax - yMin + 2f * padding);
    }
}
