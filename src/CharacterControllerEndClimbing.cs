/*
 * Finishes a climb by playing an exit animation. Once no animation is playing, it fires
 * END_CLIMBING, disables the collider and delivers the character's shoot damage to the Yeti. If a
 * pooled first effect is available, it flies on a parabola to a randomised point near a Yeti hit
 * position; through the second callback it then spawns the second effect there and applies the
 * hit. Without that effect, the damage goes straight to CharacterHasClimbed.
 */
using System;
using UnityEngine;

public class CharacterControllerEndClimbing : AbstractCharacterController {
	
	[SerializeField] private GameObject _firstFxToPlay;
	[SerializeField] private GameObject _secondFxToPlay;
    [SerializeField] private string _animationToPlay = "Teleport_Out";
    
    void OnEnable() {
        character.Child.animation.CrossFade( _animationToPlay );
    }
    
    void Update() {
        
        if( InGameScene.Paused ) return;
        
        if( !character.Child.animation.isPlaying ){
			
			character.FireCharacterEvent( Character.ECharacterEventType.E_CHARACTER_EVENT_END_CLIMBING );
			character.collider.enabled = false;
			
			GameObject fxInstance = FXManager.Instance.GetInstanceByPrefab ( _firstFxToPlay );
			if( fxInstance != null ){
				Yeti.Instance.CharacterHasClimbed();
				fxInstance.transform.position = transform.position;
				Vector3 pos = Yeti.Instance.GetRandomHitPosition( transform.position );
				// Spreads the target around the chosen hit position: x shifts by -10 to 10, y by
				// -40 to -20, and z by +20.
				pos.x += UnityEngine.Random.Range( -10f, 10f );
				pos.y += UnityEngine.Random.Range( -40f, -20f );
				pos.z += 20f;
				fxInstance.GetComponent<ParabolicMover>().ParabolaTo( pos, UnityEngine.Random.Range( 20f, 30f ), 50f, true );
				fxInstance.GetComponent<ParabolicMover>().StartFx(
					( GameObject fx ) => {
						fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
					} ,
					( GameObject fx ) => {
						GameObject secondFxInstance = FXManager.Instance.GetInstanceByPrefab( _secondFxToPlay );
						if( secondFxInstance != null ){
							secondFxInstance.transform.position = fx.transform.position;
							secondFxInstance.GetComponent<SimpleFx>().StartFx( ( GameObject fx2 ) => { fx2.GetComponent<AutoDisposablePooledObject>().AutoDispose(); } );
						}
						Yeti.Instance.Hit( character.shootProperties.DamageProperties );
					}
				);
			}
			else{
				Yeti.Instance.CharacterHasClimbed( character.shootProperties.DamageProperties );
			}

        }
    }
    
	public override void SpecificOnPause(){
        // Pause and resume act on the shoot properties' current animation name, and each link of
        // the chain is null-checked before the speed is set.
        if( character != null && character.Child != null && character.Child.animation != null && character.Child.animation[ character.shootProperties.CurrentAnimationName ] != null ){
			character.Child.animation[ character.shootProperties.CurrentAnimationName ].speed = 0f;
		}
    }

    public override void SpecificOnResume(){
        if( character != null && character.Child != null && character.Child.animation != null && character.Child.animation[ character.shootProperties.CurrentAnimationName ] != null ){
			character.Child.animation[ character.shootProperties.CurrentAnimationName ].speed = 1f;
		}
    }
}
