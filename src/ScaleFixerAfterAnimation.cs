using UnityEngine;


// Sometimes, when you enable multiple animation on a sme object and when one animation disable the object and the second how change its local scale:
// the first one, when removed leave object with its localscale obtain with the second one. It become inconsistent.
// Use this script to avoid this problem.
public class ScaleFixerAfterAnimation : MonoBehaviour {

	/// <summary>
	/// Written every LateUpdate, after animations have run, so the animated scale is overridden
	/// each frame.
	/// </summary>
	public Vector3 fixedLocalScale =  Vector3.one;

	void LateUpdate()
	{
		transform.localScale = fixedLocalScale;
	}
}
