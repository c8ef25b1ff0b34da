/*
 * Scales a climbing character's root bone offset by how strongly a climb clip is blended. Each
 * LateUpdate runs after animation has posed the bones. It scales the root bone's local position by
 * the playing climb clip's share of the total blend weight, or zeroes it while only other clips
 * play.
 */
using UnityEngine;

public class ClimbAnimationObserver : MonoBehaviour {

    private Animation _characterAnimation;
    private AnimationState _climbLongAnimationState;
    private AnimationState _climbShortAnimationState;
    private Transform _boneRootTransform;
    void Start()
    {
        Character character = this.GetComponent<Character>();
        _characterAnimation = character.Child.animation;
        _climbLongAnimationState = _characterAnimation["Climb01"];
        _climbShortAnimationState = _characterAnimation["Climb02"];
        _boneRootTransform = character.BonesRoot.transform;
    }


    void LateUpdate()
    {

        AnimationState state = null;
        if (_characterAnimation.IsPlaying("Climb01"))
        {
            state = _climbLongAnimationState;
        }
        else if (_characterAnimation.IsPlaying("Climb02"))
        {
            state = _climbShortAnimationState;
        }
        else if (_characterAnimation.isPlaying)
        {
            _boneRootTransform.localPosition = Vector3.zero;
        }

        if (state != null)
        {
            float totalWeight = 0f;
            foreach (AnimationState animationState in _characterAnimation)
            {
                totalWeight += animationState.weight;
            }

            // Example: Climb01 at weight 0.75 beside another clip at 0.25 keeps 75% of the root
            // offset; a total weight of zero drops the offset entirely.
            float coeff = totalWeight == 0 ? 0 : state.weight / totalWeight;

            Vector3 delta = _boneRootTransform.localPosition;


            _boneRootTransform.localPosition = coeff * delta;


            // Editor-only lines that show the root offset and three axes at the character.
            Debug.DrawLine(transform.position, _boneRootTransform.position);

            float debugAxisLength = 3;
            Debug.DrawLine(transform.position - Vector3.left * debugAxisLength, transform.position + Vector3.left * debugAxisLength);
            Debug.DrawLine(transform.position - Vector3.up * debugAxisLength, transform.position + Vector3.up * debugAxisLength);
            Debug.DrawLine(transform.position - Vector3.forward * debugAxisLength, transform.position + Vector3.forward * debugAxisLength);
        }
    }
}
