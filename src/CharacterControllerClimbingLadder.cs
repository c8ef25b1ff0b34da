/*
 * Plays a ladder climb animation while holding the character against where the climb began, with
 * playback speed following speedProperties. When the clip is no longer playing, it prepares the
 * walking controller with InitAfterClimbing and switches to it.
 */
using UnityEngine;

public class CharacterControllerClimbingLadder : AbstractCharacterController {

    private bool _hasJustBeenEnabled;
    
    private string _climbLongAnimationName = "Climb01";
    private string _climbShortAnimationName = "Climb02";
    
    private string _climbAnimationName = "Climb01";
    /// <summary>
    /// Must be set before this controller is enabled, since OnEnable cross-fades to the chosen
    /// clip.
    /// </summary>
    public bool LadderIsShort { set{ _climbAnimationName = value ? _climbShortAnimationName : _climbLongAnimationName; } }
    
    private Vector3 _initialPosition = Vector3.zero;
    
    void OnEnable() {
        character.Child.animation.CrossFade( _climbAnimationName, 0.1f );
        _initialPosition = character.transform.position;
        _hasJustBeenEnabled = true;
    }
    
    private void OnDisable(){
		_hasJustBeenEnabled = false;
    }

    private void Update() {
        
        if( InGameScene.Paused ) return;
        
        // _hasJustBeenEnabled keeps the first frame after enabling in the climbing branch even if
        // the cross-fade does not yet report the clip as playing. The pause check above keeps this
        // speed write from undoing the zero speed set by SpecificOnPause.
        if( _hasJustBeenEnabled || character.Child.animation.IsPlaying( _climbAnimationName ) ){
			_hasJustBeenEnabled = false;
            character.Child.animation[ _climbAnimationName ].speed = character.speedProperties.SpeedRatio;
            // Sets the transform to the start position minus the current bones-root offset: with
            // the bones root 2 units above the transform, the transform goes 2 units below
            // _initialPosition.
            transform.position = _initialPosition - ( character.BonesRoot.transform.position - transform.position );
        }
        else{
            CharacterControllerWalkingBetweenTwoPaths childController = character.controller.GetController<CharacterControllerWalkingBetweenTwoPaths>();
            childController.InitAfterClimbing();
            character.controller.SetNextController<CharacterControllerWalkingBetweenTwoPaths>();
        }
        
    }
    
    public override void SpecificOnPause(){
        character.Child.animation[ _climbAnimationName ].speed = 0f;
    }

    public override void SpecificOnResume(){
        character.Child.animation[ _climbAnimationName ].speed = 1f;
    }

}
