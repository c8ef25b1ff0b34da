/*
 * Plays an end-of-game animation on the character, switches to a rescue animation when the
 * continue option is used, and after the freeze delay waits a random time before handing control
 * back to the controller stored in TypeOfPreviousController. OnEnable subscribes to two static
 * WaveManager events and OnDisable removes them, so the handlers only fire while this state is
 * active. Update drives the random delay and also restarts the current clip whenever it stops, so
 * the chosen clip keeps repeating.
 */
using System;

using AssemblyCSharp;

using UnityEngine;

public class CharacterControllerEndGame : AbstractCharacterController
{
	////////////////////////////////////////////////////////////////////////////
	// Methods
	////////////////////////////////////////////////////////////////////////////

	#region Methods

	private void OnEnable()
	{
		WaveManager.ContinueHasBeenUsedEvent += new WaveManager.ContinueHasBeenUsed(ContinueHasBeenUsed);
		WaveManager.ContinueHasBeenUsedAndFreezeDelayHavePassedEvent += new WaveManager.ContinueHasBeenUsed(ContinueHasBeenUsedAndFreezeDelayHavePassedEvent);
		_inRandomDelay = false;
		_randomDelayTimeAccu = 0.0f;

		// The victory flag picks which of the two end-game clip names from endGameProperties is
		// played; it is only read here, so it has to be set before the controller is enabled.
		if (victory)
		{
			_currentAnimationName = character.endGameProperties.DefeatAnimationName;
		}
		else
		{
			_currentAnimationName = character.endGameProperties.VictoryAnimationName;
		}

		character.Child.animation.CrossFade(_currentAnimationName, 0.1f);
	}
	
	private void OnDisable()
	{
		WaveManager.ContinueHasBeenUsedEvent -= new WaveManager.ContinueHasBeenUsed(ContinueHasBeenUsed);
		WaveManager.ContinueHasBeenUsedAndFreezeDelayHavePassedEvent -= new WaveManager.ContinueHasBeenUsed(ContinueHasBeenUsedAndFreezeDelayHavePassedEvent);
	}
	
	// Update is called once per frame
	void Update()
	{
		if (InGameScene.Paused) return;
		if (_inRandomDelay)
		{
			// The delay only advances on unpaused frames, because of the early return above.
			_randomDelayTimeAccu += Time.deltaTime;
			if (_randomDelayTimeAccu >= _randomDelayTime)
			{
				_inRandomDelay = false;
				_randomDelayTimeAccu = 0.0f;

				// now set up the previous state
				character.controller.SetNextController(TypeOfPreviousController);
			}
		}

		// Calling Play whenever nothing is playing restarts the current clip, so it repeats until
		// another clip name is chosen.
		if (!character.Child.animation.isPlaying)
		{
			character.Child.animation.Play(_currentAnimationName);
		}
	}
	
	private void ContinueHasBeenUsed()
	{
		_currentAnimationName = character.endGameProperties.RescueTeamAnimationName;
		
		character.Child.animation.CrossFade(_currentAnimationName, 0.1f);
	}
	
	private void ContinueHasBeenUsedAndFreezeDelayHavePassedEvent()
	{
		_inRandomDelay = true;
		// Random.Range on floats includes both ends, so with a ShootCooldown of 2 control returns
		// anywhere from 0 to 2 seconds later, and each character rolls its own delay.
		_randomDelayTime = UnityEngine.Random.Range(0.0f, character.shootProperties.ShootCooldown);
	}

	public override void SpecificOnPause()
	{
		// Speed is only zeroed when this state is enabled and every link down to the named clip
		// exists; otherwise the call does nothing.
		if (enabled && character != null && character.Child != null && character.Child.animation != null && character.Child.animation[_currentAnimationName] != null)
		{
			character.Child.animation[_currentAnimationName].speed = 0;
		}
	}

	public override void SpecificOnResume()
	{
		if (enabled && character != null && character.Child != null && character.Child.animation != null && character.Child.animation[_currentAnimationName] != null)
		{
			character.Child.animation[_currentAnimationName].speed = 1;
		}
	}

	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Properties
	////////////////////////////////////////////////////////////////////////////

	#region Properties
	
	public Type TypeOfPreviousController
	{
		get { return _typeOfPreviousController; }
		set { _typeOfPreviousController = value; }
	}

	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Attributes
	////////////////////////////////////////////////////////////////////////////

	#region Attributes
	private Type _typeOfPreviousController = null;
	private bool _inRandomDelay = false;
	private float _randomDelayTime = 5.0f;
	private float _randomDelayTimeAccu = 0.0f;
	private string _currentAnimationName = string.Empty;
	#endregion

	public bool victory = false;
}
