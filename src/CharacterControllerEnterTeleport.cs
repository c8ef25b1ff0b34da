/*
 * Plays the enter-teleporter sequence: on activation it spawns a pooled entry effect at the
 * character and starts the teleport clip. Once the clip has ended it spawns an exit effect at the
 * stored destination, moves the character there and switches to CharacterControllerLeaveTeleport.
 * The destination is read only when the clip ends, and the walking controller sets it through
 * SetTeleportPosition before switching here.
 */
using UnityEngine;

using DigitalOpus.MB.Core;

public class CharacterControllerEnterTeleport : AbstractCharacterController
{
	////////////////////////////////////////////////////////////////////////////
	// Methods
	////////////////////////////////////////////////////////////////////////////

	#region Methods

	private void OnEnable()
	{
		if (_teleportInFxPrefab != null)
		{
			GameObject go = FXManager.Instance.GetInstanceByPrefab(_teleportInFxPrefab);
			if (go != null)
			{
				go.transform.position = transform.position;
				go.GetComponent<SimpleFx>().StartFx((simpleFx) =>
				{
					simpleFx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
				});
			}
		}
		character.HasEnterInTeleporter = true;
		// Speed is forced back to 1 because a pause during an earlier teleport may have left this
		// clip at speed 0.
		character.Child.animation[_animationName].speed = 1.0f;
		character.Child.animation.CrossFade(_animationName, 0.2f);

		_hasJustEnterTheController = true;
	}

	// Update is called once per frame
	void Update()
	{
		// The first Update after OnEnable is skipped so the clip that was just cross-faded is not
		// judged finished before it starts; a paused frame also clears the flag.
		if (InGameScene.Paused || _hasJustEnterTheController) 
		{
			_hasJustEnterTheController = false;
			return;
		}

		if (!character.Child.animation.IsPlaying(_animationName))
		{
			if (_teleportOutFxPrefab != null)
			{
				GameObject go = FXManager.Instance.GetInstanceByPrefab(_teleportOutFxPrefab);
				if (go != null)
				{
					go.transform.position = _teleportPosition;
					go.GetComponent<SimpleFx>().StartFx((simpleFx) =>
					{
						simpleFx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
					});
				}
			}
			transform.position = _teleportPosition;
			character.controller.SetNextController<CharacterControllerLeaveTeleport>();
		}
	}

	public void SetTeleportPosition(Vector3 teleportTo)
	{
		_teleportPosition = teleportTo;
	}

	/// <summary>
	/// Only a clip that is currently playing is frozen, so pausing after the clip has ended changes
	/// nothing.
	/// </summary>
	public override void SpecificOnPause() 
	{
		if (character.Child.animation.IsPlaying(_animationName) && _animationName != null)
		{ 
			character.Child.animation[_animationName].speed = 0;
		}
	}

	public override void SpecificOnResume() 
	{ 
		if (character.Child.animation.IsPlaying(_animationName) && _animationName != null)
		{  
			character.Child.animation[_animationName].speed = 1;
		}
	}

	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Attributes
	////////////////////////////////////////////////////////////////////////////

	#region Attributes
	[SerializeField] private string _animationName = "Teleport";
	[SerializeField] private GameObject _teleportInFxPrefab;
	[SerializeField] private GameObject _teleportOutFxPrefab;

	// teleport desired position
	private Vector3 _teleportPosition;
	bool _hasJustEnterTheController = true;
	#endregion
}
