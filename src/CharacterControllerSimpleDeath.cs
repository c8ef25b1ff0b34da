using UnityEngine;

/// <summary>
/// Plays the death clip once, then sinks the body 4 units and raises DIED, then REALLY_DIED when
/// the sinking ends.
/// </summary>
public class CharacterControllerSimpleDeath : AbstractCharacterController
{
	////////////////////////////////////////////////////////////////////////////
	// Methods
	////////////////////////////////////////////////////////////////////////////

	#region Methods
	// Use this for initialization
	void Start()
	{
		_simpleMover = GetComponent<SimpleMover>();
		// The clip length is read once; death is timed from this length and not from the
		// animation's state, so pausing the clip does not stretch it.
		_animTime = character.Child.animation[animationName].length;
	}

	private void OnEnable()
	{
		_currentAnimTime = 0;
		_animating = true;
		character.Child.animation[animationName].speed = 1.0f;
		character.Child.animation.CrossFade(animationName, 0.1f);
		character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_DYING;
		// The collider is turned off at once so a dying character no longer takes hits.
		gameObject.GetComponent<Collider>().enabled = false;
		_hasEnded = false;
	}
	
	void Update()
	{
		if (_animating)
		{
			// This timer ignores the game pause, unlike the other states.
			_currentAnimTime += Time.deltaTime;
			if (_currentAnimTime >= _animTime)
			{ // if the animation is over playing
				_animating = false;
			}
		}
		if (!_animating && !_hasEnded)
		{ // if a single animation is reqeusted and this animation has played once
			_hasEnded = true;
			EndTimer();
		}
	}

	void EndTimer()
	{
			_simpleMover = GetComponent<SimpleMover>();
			Vector3 destPos = new Vector3(transform.position.x, transform.position.y-4, transform.position.z);
			_simpleMover.MoveTo(destPos,disapearingSpeed);
			// The handler is attached after MoveTo starts; it detaches itself in disapear, so each
			// death adds one subscription.
			_simpleMover.hasFinishedEvent += new SimpleMover.hasFinished(disapear);
			character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);
	}


	void disapear(GameObject sender)
	{
		_simpleMover.hasFinishedEvent -= new SimpleMover.hasFinished(disapear);
		character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED);
	}
	
	public override void SpecificOnPause() 
	{
		if (character.Child.animation.IsPlaying(animationName) && animationName != null)
		{ 
			character.Child.animation[animationName].speed = 0;
		}
	}
	
	public override void SpecificOnResume() 
	{ 
		if (character.Child.animation.IsPlaying(animationName) && animationName != null)
		{  
			character.Child.animation[animationName].speed = 1;
		}
	}
	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Attributes
	////////////////////////////////////////////////////////////////////////////

	#region Attributes
	private SimpleMover _simpleMover;
	/// <summary>
	///  the animation name for cool FX death
	/// </summary>
	public string animationName;
	// determine if the death has finish or not
	bool _hasEnded = false;

	// determing if we are animating or not
	bool _animating = false;
	// the total animation time
	float _animTime = 0.0f;
	float _currentAnimTime = 0.0f;
	// speed at which the dead character sinks away
	public float disapearingSpeed = 2.0f;
	#endregion
}
