// The studio's camera effect base: an offset added to the camera each frame until the effect is finished.
using UnityEngine;

public abstract class CameraFx
{
	public bool IsFinished { get; protected set; }

	// Advances the effect by dt seconds and returns this frame's offset.
	public abstract Vector3 Update(float dt);
}
