/*
 * Runs the death of a character blown away by wind. On enable it marks the character dying,
 * disables its collider, turns it sideways, and plays the fall animation and sounds. Once the
 * animation has stopped, it fires DIED and then REALLY_DIED.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterControllerBlownByWind : AbstractCharacterController{

	private bool _fromLeft;
	public bool FromLeft { set { _fromLeft = value; } }
	
	private string _animationName = "Die_Fall";
	[SerializeField] List<AudioClip> _sounds = new List<AudioClip>();
	
	private void OnEnable() {
        character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_DYING;
        gameObject.collider.enabled = false;
		
		// Character.SpecificDeath sets FromLeft before enabling this controller; from the left the
		// facing becomes (-1,0,1), a 45-degree diagonal.
		transform.forward = Vector3.forward + ( _fromLeft ? Vector3.left : Vector3.right );
		character.Child.animation.CrossFade( _animationName, 0.1f );
		
		if( _sounds != null ) AudioManager.Instance.PlaySoundAtPos( _sounds, transform.position );
    }

   void Update() {
        if( !character.Child.animation.isPlaying ) {

                character.FireCharacterEvent( Character.ECharacterEventType.E_CHARACTER_EVENT_DIED );
                character.FireCharacterEvent( Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED );
 
        }
    }
    
	public override void SpecificOnPause(){
        character.Child.animation[ _animationName ].speed = 0f;
    }

    public override void SpecificOnResume(){
        character.Child.animation[ _animationName ].speed = 1f;
    }
}
