// Stand-in for the NGUI UI toolkit: grids, tables and draggable (scrolled) panels.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;
	bool _started;

	void Start()
	{
		_started = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Row-major cells from the grid's origin, rows going down; deferred to Start as in NGUI.
	public void Reposition()
	{
		if (!_started)
		{
			repositionNow = true;
			return;
		}
		int x = 0;
		int y = 0;
		foreach (Transform t in NGUITools.LayoutChildren(transform, sorted, hideInactive))
		{
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;
	bool _started;

	void Start()
	{
		_started = true;
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Children side by side by index, each sized by its widgets, wrapping after `columns` (0: one row).
	public void Reposition()
	{
		if (!_started)
		{
			repositionNow = true;
			return;
		}
		float x = 0f;
		float y = 0f;
		float rowHeight = 0f;
		int column = 0;
		foreach (Transform t in NGUITools.LayoutChildren(transform, sorted, hideInactive))
		{
			Bounds b = NGUITools.RelativeBounds(transform, t);
			Vector3 pos = t.localPosition;
			Vector3 min = b.min - pos;
			Vector3 max = b.max - pos;
			t.localPosition = new Vector3(x + padding.x - min.x, -y - padding.y - max.y, pos.z);
			x += max.x - min.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, max.y - min.y + padding.y * 2f);
			if (columns > 0 && ++column >= columns)
			{
				column = 0;
				x = 0f;
				y += rowHeight;
				rowHeight = 0f;
			}
		}
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	// The widgets under the panel, in its local space.
	public Bounds bounds { get { return NGUITools.RelativeBounds(transform, transform); } }

	// Moves the content back inside the panel's clip area (no spring: always at once). False when nothing moved.
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null || panel.clipRange.z <= 0f || panel.clipRange.w <= 0f)
		{
			return false;
		}
		Bounds b = bounds;
		Vector4 clip = panel.clipRange;
		float dx = ConstrainOffset(b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f);
		float dy = ConstrainOffset(b.min.y, b.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f);
		if (Mathf.Abs(dx) + Mathf.Abs(dy) <= 0.001f)
		{
			return false;
		}
		transform.localPosition += new Vector3(dx, dy, 0f);
		clip.x -= dx;
		clip.y -= dy;
		panel.clipRange = clip;
		return true;
	}

	static float ConstrainOffset(float min, float max, float areaMin, float areaMax)
	{
		float excess = (max - min) - (areaMax - areaMin);
		if (excess > 0f)
		{
			areaMin -= excess;
			areaMax += excess;
		}
		float offset = 0f;
		if (min < areaMin)
		{
			offset += areaMin - min;
		}
		if (max > areaMax)
		{
			offset -= max - areaMax;
		}
		return offset;
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}
