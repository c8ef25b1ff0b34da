// Keeps a panel nested in a sliding (clipped) panel clipped to the sliding panel's region.
using UnityEngine;

public class UIPanelWithinSlidingPanelClippingController : MonoBehaviour
{
	[SerializeField]
	private UIPanel _slidingPanel;

	public UIPanel SlidingPanel
	{
		get { return _slidingPanel; }
		set { _slidingPanel = value; }
	}

	/// <summary>
	/// Copies the sliding panel's clip region into this panel, in this panel's local space.
	/// </summary>
	public void DoUpdate()
	{
		if (_slidingPanel == null)
		{
			return;
		}
		Vector4 clip = _slidingPanel.clipRange;
		Transform from = _slidingPanel.transform;
		Vector3 min = transform.InverseTransformPoint(from.TransformPoint(new Vector3(clip.x - clip.z * 0.5f, clip.y - clip.w * 0.5f, 0f)));
		Vector3 max = transform.InverseTransformPoint(from.TransformPoint(new Vector3(clip.x + clip.z * 0.5f, clip.y + clip.w * 0.5f, 0f)));
		GetComponent<UIPanel>().clipRange = new Vector4((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, max.x - min.x, max.y - min.y);
	}
}
