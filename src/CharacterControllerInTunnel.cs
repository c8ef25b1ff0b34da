/*
 * Hides the character inside a tunnel by disabling its collider and mesh root, then after the
 * duration given to SetDuration switches back to CharacterControllerWalking, with OnDisable making
 * it visible and collidable again.
 */
using UnityEngine;

public class CharacterControllerInTunnel : AbstractCharacterController
{
	////////////////////////////////////////////////////////////////////////////
	// Methods
	////////////////////////////////////////////////////////////////////////////

	#region Methods

	private void OnEnable()
	{
		_currentDuration = 0;
		character.collider.enabled = false;
		character.MeshRoot.SetActive(false);
	}

	// Update is called once per frame
	void Update()
	{
		if (InGameScene.Paused) return;
		_currentDuration += Time.deltaTime;
		// The comparison is strict, so with the default duration of 0 the state ends on the first
		// unpaused frame with a positive delta time.
		if (_currentDuration > _duration)
		{
			character.controller.SetNextController<CharacterControllerWalking>();
		}
	}

	private void OnDisable()
	{
		character.collider.enabled = true;
		character.MeshRoot.SetActive(true);
	}

	public void SetDuration(float duration)
	{
		_duration = duration;
	}

	public override void SpecificOnPause() { }
	public override void SpecificOnResume() { }

	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Attributes
	////////////////////////////////////////////////////////////////////////////

	#region Attributes
	float _duration;
	float _currentDuration;
	#endregion
}
