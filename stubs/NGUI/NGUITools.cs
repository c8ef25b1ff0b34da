// Stand-in for the NGUI UI toolkit: NGUITools (activation, children, widgets, sound volume) and layout helpers.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	// NGUI keeps it in the player prefs; here it lives in memory.
	public static float soundVolume = 1f;

	// As NGUI: activating also activates the children when none of them is active.
	public static void SetActive(GameObject go, bool state)
	{
		if (state)
		{
			Activate(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf)
			{
				return;
			}
		}
		for (int i = 0; i < t.childCount; ++i)
		{
			Activate(t.GetChild(i));
		}
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	// Instantiates the prefab under the parent, keeping the prefab's local pose.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = prefab.transform.localPosition;
		t.localRotation = prefab.transform.localRotation;
		t.localScale = prefab.transform.localScale;
		go.layer = parent.layer;
		return go;
	}

	// A child named after the widget ("Label", "Sprite"), drawn above the widgets already under the parent.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = 0;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
		{
			depth = Mathf.Max(depth, w.depth + 1);
		}
		GameObject child = AddChild(go);
		string name = typeof(T).Name;
		child.name = name.StartsWith("UI") ? name.Substring(2) : name;
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	// As NGUI: unparented at once so a layout pass in the same frame no longer sees it.
	public static void Destroy(Object obj)
	{
		if (obj != null)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.transform.parent = null;
			}
			Object.Destroy(obj);
		}
	}

	internal static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	// The children a grid or table lays out, in order.
	internal static List<Transform> LayoutChildren(Transform parent, bool sorted, bool hideInactive)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf)
			{
				list.Add(t);
			}
		}
		if (sorted)
		{
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		return list;
	}

	// Box around the widgets under content, in root's local space (an NGUI 2 widget's size is its local scale).
	internal static Bounds RelativeBounds(Transform root, Transform content)
	{
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (UIWidget w in widgets)
		{
			for (int corner = 0; corner < 2; ++corner)
			{
				Vector3 p = new Vector3(corner - 0.5f, corner - 0.5f, 0f);
				for (Transform t = w.transform; t != null && t != root; t = t.parent)
				{
					Vector3 s = t.localScale;
					p = new Vector3(p.x * s.x, p.y * s.y, 0f) + t.localPosition;
				}
				minX = Mathf.Min(minX, p.x);
				minY = Mathf.Min(minY, p.y);
				maxX = Mathf.Max(maxX, p.x);
				maxY = Mathf.Max(maxY, p.y);
			}
		}
		return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, 0f), new Vector3(maxX - minX, maxY - minY, 0f));
	}
}
