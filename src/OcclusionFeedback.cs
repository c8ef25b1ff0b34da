// Base of the scene objects that give feedback when they hide something (covers); subclasses set up in ExtraStart.
using UnityEngine;

public class OcclusionFeedback : MonoBehaviour
{
	protected Mesh _originalMesh;

	private void Start()
	{
		ExtraStart();
	}

	protected virtual void ExtraStart()
	{
	}
}
