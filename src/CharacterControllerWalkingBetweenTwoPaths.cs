/*
 * Moves a character in a straight line from its position to a destination over a time set by a
 * mapping length. It turns first toward the line and then toward the tangent given for the
 * destination. Init fixes the segment and how the turns are split along it; each unpaused Update
 * advances position and rotation, and at the end FinishGoOnNextPath hands over to the shooting,
 * end-climbing or walking controller. While the controller is enabled, the character is killed if
 * the walking controller's current path is destroyed.
 */
using UnityEngine;


public class CharacterControllerWalkingBetweenTwoPaths : AbstractCharacterController {


    public float minRotationSpeed = 200; // 200 degree / s

    private Vector3 m_vDestination;
    private Vector3 m_vComingFrom;
    private Vector3 m_vNextTangeant;

    private Quaternion m_ComingFromRotation;
    private Quaternion m_DirectionRotation;
    private Quaternion m_DestinationRotation;

    private float m_coeffFromToDirectionRotation;
    private float m_coeffDirectionToDestinationRotation;

    private float m_fLength;
    private float m_fInvertLength;
    /// <summary>
    /// Stored inverted; MappingLength converts on get and on set.
    /// </summary>
    private float m_fInvertMappingLength;
    private float m_fWalkedDistance = 0f;
    public float MappingLength
    {
        get
        {
            return 1f / m_fInvertMappingLength;
        }
        set
        {
            m_fInvertMappingLength = 1f / value;
        }
    }

    public void InitAfterClimbing()
    {
           
       // Restarts toward the same destination and tangent with the remaining distance as the
       // mapping length, so the rest of the way is covered at the character's plain speed.
       Init(m_vDestination, m_vNextTangeant, (transform.position - m_vDestination).magnitude);
    }

    public void Init(Vector3 destination, Vector3 directionAtDestination, float mappingLength)
    {
        m_fWalkedDistance = 0f;
        MappingLength = mappingLength;
        m_vNextTangeant = directionAtDestination;
        m_vDestination = destination;
        m_vComingFrom = transform.position;

        Vector3 direction = m_vDestination - m_vComingFrom;
        m_fLength = direction.magnitude;
        m_fInvertLength = 1f / m_fLength;

        m_ComingFromRotation = transform.rotation;
        // Only the horizontal parts of the vectors are used, so these rotations are turns about
        // the vertical axis.
        m_DirectionRotation = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z), Vector3.up);
        m_DestinationRotation = Quaternion.LookRotation(new Vector3(m_vNextTangeant.x, 0f, m_vNextTangeant.z), Vector3.up);

        // calcul des pourcentages de chemin pour les rotations
        m_coeffFromToDirectionRotation = Quaternion.Angle(m_ComingFromRotation, m_DirectionRotation) / minRotationSpeed;
        m_coeffDirectionToDestinationRotation = Quaternion.Angle(m_DirectionRotation, m_DestinationRotation) / minRotationSpeed;
        // Each turn takes a share of the path equal to its angle divided by minRotationSpeed. At
        // 200, a 90° first turn takes 0.45 and a 45° final turn takes 0.225; their sum of 0.675
        // needs no scaling, and the final turn starts at 1 − 0.225 = 0.775. Two 180° turns give
        // 0.9 each, which is scaled to 0.5 each so they meet mid-path.
        float normalization = m_coeffFromToDirectionRotation + m_coeffDirectionToDestinationRotation;

        if (normalization > 1f)
        {
            m_coeffFromToDirectionRotation /= normalization;
            m_coeffDirectionToDestinationRotation /= normalization;
        }

        m_coeffDirectionToDestinationRotation = 1f - m_coeffDirectionToDestinationRotation;
                            
    }

    // Use this for initialization
    void OnEnable()
    {
        character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_WALKING;

        // The path comes from the walking controller. OnDisable unsubscribes from whatever path
        // that controller reports at that moment, so it must still be the same path.
        character.controller.GetController<CharacterControllerWalking>().getCurrentValbezoPath().ThisPathHasBeenDestroyed += new ValbezoPath.HasBeenDestroyedCallback(PathHasBeenDestroyedCallback);
        Update(); //Little trick to be stable on frame rate
    }

    void OnDisable()
    {
        character.controller.GetController<CharacterControllerWalking>().getCurrentValbezoPath().ThisPathHasBeenDestroyed -= new ValbezoPath.HasBeenDestroyedCallback(PathHasBeenDestroyedCallback);
    }

    private void PathHasBeenDestroyedCallback(ValbezoPath destroyedNode)
    {
        character.Kill(DamageProperties.buildingDamages);
    }

    // Update is called once per frame
    void Update()
    {
        if (InGameScene.Paused)
        {
            return;
        }

        // Kept so that the walk animation can follow the distance moved this frame.
        Vector3 oldPos = transform.position;

        GoOnNextPath();
        ProcessWalkAnimation(oldPos);

    }

    private void GoOnNextPath()
    {
        // A zero-length segment finishes at once, because m_fInvertLength would not be finite.
        if (m_vComingFrom == m_vDestination
        )
        {
            FinishGoOnNextPath();
            return;
        }

        // propotionnal to deltaTime solution (no pb with framerate)
        m_fWalkedDistance += character.speedProperties.Speed * Time.deltaTime * m_fLength * m_fInvertMappingLength;
        // Each frame adds speed·dt·length/mappingLength, so coeff grows by speed·dt/mappingLength
        // and the trip takes mappingLength/speed seconds whatever the real length: a mapping
        // length of 10 at speed 2 takes 5 s. Vector3.Lerp clamps coeff above 1, so the character
        // stops on the destination.
        float coeff = m_fWalkedDistance * m_fInvertLength;
        transform.position = Vector3.Lerp(m_vComingFrom, m_vDestination, coeff);
        
             

        //set rotation smoothly
        Quaternion lookAtDest = m_DirectionRotation;
        // Between the two turn windows the character faces along the segment.
        if(coeff <= m_coeffFromToDirectionRotation)
        {
            lookAtDest = Quaternion.Lerp(m_ComingFromRotation, m_DirectionRotation, coeff / m_coeffFromToDirectionRotation);
        }
        else if(coeff >= m_coeffDirectionToDestinationRotation)
        {
            lookAtDest = Quaternion.Lerp(m_DirectionRotation, m_DestinationRotation, (coeff - m_coeffDirectionToDestinationRotation) / (1f - m_coeffDirectionToDestinationRotation));
        }
        transform.rotation = lookAtDest;




        // Reaching the end lets the character's shoot settings choose the next controller.
        if (coeff >= 1f)
        {
            FinishGoOnNextPath();
        }      
    }

    /// <summary>
    /// Any shoot spot index of 0 or more sends the character to shoot, or to end its climb when the
    /// destination zone's exact type is ClimberZone (a subclass does not match); otherwise it goes
    /// back to walking.
    /// </summary>
    void FinishGoOnNextPath()
    {
        // El famoso shootProperties.shootSpot >= 0, switch to CharacterControllerShooting
        if (character.shootProperties.shootSpot >= 0 || character.shootProperties.noStopShootSpot >= 0)
        {
            // dirty hack to fix incoherence with ClimberZone when auto-unnocupying the clempZone when in climbing
            if (character.shootProperties.shootZoneDestination.GetType() == typeof(ClimberZone))
            {
                character.controller.SetNextController<CharacterControllerEndClimbing>();
            }
            else
            {
                character.controller.SetNextController<CharacterControllerShooting>();
            }
        }
        else
        {
            character.controller.SetNextController<CharacterControllerWalking>();
        }
        
    }


    public override void SpecificOnPause()
    {
        if (null != character && null != character.Child)
        {
            // Freezes the current walk clip; SpecificOnResume sets it back to normal speed.
            character.Child.animation[character.walkProperties.CurrentAnimationName].speed = 0;
        }
    }

    public override void SpecificOnResume()
    {
        if (null != character && null != character.Child)
        {
            character.Child.animation[character.walkProperties.CurrentAnimationName].speed = 1;
        }
    }

}
