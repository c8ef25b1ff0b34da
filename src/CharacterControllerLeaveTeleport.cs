/*
 * Plays the teleport exit clip after CharacterControllerEnterTeleport has moved the character, and
 * switches to CharacterControllerWalking once that clip is no longer playing.
 */
using UnityEngine;

public class CharacterControllerLeaveTeleport : AbstractCharacterController
{
	////////////////////////////////////////////////////////////////////////////
	// Methods
	////////////////////////////////////////////////////////////////////////////

	#region Methods

	private void OnEnable()
	{
		// Speed is reset to 1 since a pause during an earlier use may have left the clip frozen.
		character.Child.animation[_animationName].speed = 1.0f;
		character.Child.animation.CrossFade(_animationName, 0.2f);
		_hasJustEnterTheController = true;
	}

	// Update is called once per frame
	void Update()
	{
		// Skipping the first Update after entry keeps the clip that was just cross-faded from
		// being seen as already finished.
		if (InGameScene.Paused || _hasJustEnterTheController) 
		{
			_hasJustEnterTheController = false;
			return;
		}

		if (!character.Child.animation.IsPlaying(_animationName))
		{
			character.controller.SetNextController<CharacterControllerWalking>();
		}
	}
	
	public override void SpecificOnPause() 
	{
		// Pausing only freezes the clip while it is playing.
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
	[SerializeField] private string _animationName = "Teleport_Out";
	private Vector3 _teleportPosition;
	bool _hasJustEnterTheController = true;
	#endregion
}
