// Stand-in for NGUI (Tasharen) layout: UIGrid, UITable and NGUIMath.CalculateRelativeWidgetBounds.
// Plain layout: the active children are placed in rows and columns with fixed spacing (UIGrid) or by
// the size of their widgets (UITable). A widget is a box of width x height centred on its transform.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    // Children per row; 0 puts them all in one row.
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    // The active children in order, left to right, then top to bottom, one cell apart.
    public void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
                continue;

            int column = maxPerLine > 0 ? index % maxPerLine : index;
            int row = maxPerLine > 0 ? index / maxPerLine : 0;
            child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, child.localPosition.z);
            index++;
        }
    }
}

public class UITable : MonoBehaviour
{
    // Children per row; 0 puts them all in one row.
    public int columns = 0;
    // Space around each child, on both sides.
    public Vector2 padding = Vector2.zero;

    // The active children in order, left to right, then top to bottom. A column is as wide as its
    // widest child and a row as tall as its tallest, measured with NGUIMath.
    public void Reposition()
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
                children.Add(child);
        }
        if (children.Count == 0)
            return;

        int columnCount = columns > 0 ? columns : children.Count;
        int rowCount = (children.Count + columnCount - 1) / columnCount;

        // Each child's box, relative to the child's own position in the table.
        Vector3[] mins = new Vector3[children.Count];
        Vector3[] maxs = new Vector3[children.Count];
        float[] columnWidth = new float[columnCount];
        float[] rowHeight = new float[rowCount];
        for (int i = 0; i < children.Count; i++)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, children[i]);
            Vector3 offset = children[i].localPosition;
            mins[i] = b.min - offset;
            maxs[i] = b.max - offset;
            columnWidth[i % columnCount] = System.Math.Max(columnWidth[i % columnCount], b.size.x);
            rowHeight[i / columnCount] = System.Math.Max(rowHeight[i / columnCount], b.size.y);
        }

        for (int i = 0; i < children.Count; i++)
        {
            int column = i % columnCount;
            int row = i / columnCount;

            float left = 0f;
            for (int c = 0; c < column; c++)
                left += columnWidth[c] + padding.x * 2f;
            float top = 0f;
            for (int r = 0; r < row; r++)
                top += rowHeight[r] + padding.y * 2f;

            float x = left + padding.x - mins[i].x;
            float y = -(top + padding.y) - maxs[i].y;
            children[i].localPosition = new Vector3(x, y, children[i].localPosition.z);
        }
    }
}

public static class NGUIMath
{
    // The box around the enabled widgets under content (content included; inactive children left
    // out), in the space of relativeTo. No widget: zero bounds.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        bool found = false;
        Vector3 min = Vector3.zero;
        Vector3 max = Vector3.zero;
        if (relativeTo != null && content != null)
            AddWidgets(relativeTo, content, ref found, ref min, ref max);

        if (!found)
            return new Bounds(Vector3.zero, Vector3.zero);
        return new Bounds((min + max) * 0.5f, max - min);
    }

    private static void AddWidgets(Transform relativeTo, Transform t, ref bool found, ref Vector3 min, ref Vector3 max)
    {
        UIWidget widget = t.GetComponent<UIWidget>();
        if (widget != null && widget.enabled)
        {
            float halfWidth = widget.width * 0.5f;
            float halfHeight = widget.height * 0.5f;
            Vector3 a = relativeTo.InverseTransformPoint(t.TransformPoint(new Vector3(-halfWidth, -halfHeight, 0f)));
            Vector3 b = relativeTo.InverseTransformPoint(t.TransformPoint(new Vector3(halfWidth, halfHeight, 0f)));
            Vector3 lo = new Vector3(System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y), System.Math.Min(a.z, b.z));
            Vector3 hi = new Vector3(System.Math.Max(a.x, b.x), System.Math.Max(a.y, b.y), System.Math.Max(a.z, b.z));
            if (!found)
            {
                min = lo;
                max = hi;
                found = true;
            }
            else
            {
                min = new Vector3(System.Math.Min(min.x, lo.x), System.Math.Min(min.y, lo.y), System.Math.Min(min.z, lo.z));
                max = new Vector3(System.Math.Max(max.x, hi.x), System.Math.Max(max.y, hi.y), System.Math.Max(max.z, hi.z));
            }
        }

        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
                AddWidgets(relativeTo, child, ref found, ref min, ref max);
        }
    }
}
