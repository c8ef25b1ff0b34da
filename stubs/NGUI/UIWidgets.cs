// Stand-in for the NGUI UI toolkit: widgets (labels, sprites), panels, root, anchors, atlases and fonts.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color _color = Color.white;
	[SerializeField] int _depth;

	public Color color { get { return _color; } set { _color = value; } }
	public float alpha { get { return _color.a; } set { _color.a = value; } }
	public int depth { get { return _depth; } set { _depth = value; } }
	public Transform cachedTransform { get { return transform; } }

	// Host-facing: active in hierarchy, enabled, and alpha (times its panel's alpha) above zero.
	public bool isVisible
	{
		get
		{
			UIPanel panel = NGUITools.FindInParents<UIPanel>(transform);
			return gameObject.activeInHierarchy && enabled && alpha * (panel != null ? panel.alpha : 1f) > 0f;
		}
	}

	/// <summary>
	/// Empty in this stub, so nothing changes; NGUI's widgets snap their position and size to whole
	/// pixels here.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	[SerializeField] string _text = "";
	public UIFont font;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = new Vector2(1f, 1f);

	public string text { get { return _text; } set { _text = value ?? ""; } }
}

public class UISprite : UIWidget
{
	[SerializeField] float _fillAmount = 1f;
	public UIAtlas atlas;
	public string spriteName;

	public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
}

public class UIFilledSprite : UISprite
{
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
	public float alpha = 1f;

	// Widgets are found through the hierarchy; nothing to register.
	public void AddWidget(UIWidget widget)
	{
	}
}

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 720;
}

/// <summary>
/// Only stores the side and offset; unlike NGUI's UIAnchor, nothing moves the object to that screen
/// side.
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Side side = Side.Center;
	public Vector2 relativeOffset;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}
