/*
 * Positions the in-game camera, in one of three states at a time: panning from input, easing
 * toward a MoveTo target, or playing a cutscene animation. TouchInputController calls Translate
 * during Update, which adds to _frameDisplacement; LateUpdate then consumes that amount through
 * SmoothDamp and a springy clamp to the map limits. _baseCamPos holds the camera position without
 * zoom or shake. MoveCamera adds the zoom offset along the forward axis, and ApplyCameraFxs then
 * layers the shake offsets on top. While MenuYeti is not in game or is zooming on a climber, this
 * class leaves the transform alone and rebases on it afterwards. Awake registers the instance with
 * the scene accessor and as the shake driver.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using UnityEngine;
using UnityEngineExtensions;
using Plugins.Valbezo_Unity.EmbeddedTesting_T2T.Scripts.Runtime;

public class CameraController : MonoBehaviour, IShackableCameraController
{
    //-------------------------- properties
    public float leftLimit = 250f;
    /// <summary>
    /// Clamp uses rightLimit as the minimum and leftLimit as the maximum, so x stays within [-250,
    /// 250] with these defaults.
    /// </summary>
    public float rightLimit = -250f;

    /// <summary>
    /// The z range is [topLimit, botLimit], which is [-200, 300] here.
    /// </summary>
    public float topLimit = -200f;
    public float botLimit = 300f;

    /// <summary>
    /// At a zoom ratio of 1, the camera sits this many units along its forward axis from
    /// _baseCamPos.
    /// </summary>
    public float distanceMaxZoom = 10f;

    private float _customMoveToCoefficient = 2f;
    /// <summary>
    /// Applies to one MoveTo only; it is reset when that move completes.
    /// </summary>
    private bool _useCustomMoveToCefficient = false;
    public float moveToCoefficient = 2f;

    [SerializeField]
    private bool _inputEnabled = true;
    
    /// <summary>
    /// Position before the zoom and shake offsets are added; panning, MoveTo and clamping all work
    /// on this value.
    /// </summary>
    private Vector3 _baseCamPos;
    private Vector3 _actualCamPos;
    private Quaternion _baseCamRotation;
    private bool _menuYetiMoving;
    
    private Vector3 _sourcePos = Vector3.zero;
    private Vector3 _destPos = Vector3.zero;

    private bool _clampInLimits = true;

    public bool ClampInLimits
    {
        get { return _clampInLimits; }
        set { _clampInLimits = value; }
    }

    /// <summary>
    /// Carries pan momentum between frames for SmoothDamp; it is zeroed by MoveTo, by the MenuYeti
    /// rebase and when the camera overshoots the outer margin.
    /// </summary>
    private Vector3 _velocity = Vector3.zero;
    private float _smoothTime = 1f;
    /// <summary>
    /// Separate velocity for the spring back toward the inner limits, so it does not interfere with
    /// pan momentum.
    /// </summary>
    private Vector3 _velocitySpringClamp = Vector3.zero;
    private float _smoothTimeSpringClamp = 0.2f;


    private GameObject mainCamera;

    private float _zoomRatio = 0f;

    /// <summary>
    /// Sum of all Translate calls since the last LateUpdate; it is cleared after each use.
    /// </summary>
    private Vector3 _frameDisplacement = Vector3.zero;

    [SerializeField]
    private Animation _animation;

    /// <summary>
    /// How far past the limits a pan may go before the camera is hard-stopped and sprung back.
    /// </summary>
    private float _outerMargins = 10;

    //-------------------------- methods

    enum ECameraControlState
    {
        E_INPUTS, E_MOVE_TO, E_ANIMATION
    }

    private ECameraControlState _cameraControlState;
    private Action _targetingCallback;
    private float _advancement;

    /// <summary>
    /// Shared by every instance; Instance returns null once OnDestroy has dismissed and cleared it.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;

    public static CameraController Instance
    {
        get { return _accessor == null ? null : _accessor.InGameSceneInstance.CameraControllerInstance; }
    }

    private void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.CameraControllerInstance = this;

        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        // Makes this instance the one that ShackableCameraController forwards to.
        ShackableCameraController.Driver = this;
    }

    private void OnPause()
    {
        // The serialized Animation is used if set, otherwise the component's own animation.
        var anim = _animation == null ? animation : _animation;
        if (anim != null)
        {
            foreach (AnimationState animState in anim)
            {
                animState.speed = 0;
            }
        }
    }

    private void OnResume()
    {
        var anim = _animation == null ? animation : _animation;
        if (anim != null)
        {
            foreach (AnimationState animState in anim)
            {
                // Every clip is set back to speed 1, whatever speed it had before the pause.
                animState.speed = 1;
            }
        }
    }

    private void OnStartExitScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    private bool _registeredOnExitScene;
    private void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
        
        // _accessor is static, so destroying this object clears it for all callers of Instance.
        _accessor.DismissAccessor();
        _accessor = null;
    }

    // Use this for initialization
    void Start()
    {
        ValbezoDebug.Log("[Camera] Starting ");
        _baseCamPos = transform.position;
        _actualCamPos = transform.position;

        _baseCamRotation = transform.rotation;
    }

    void LateUpdate()
    {
        if (InGameScene.Paused)
        {
            return;
        }
        // MenuYeti moves this camera itself on the way into the game and onto a dying climber: the pan stands aside
        // meanwhile, then takes up from where MenuYeti left the camera (a pan does not outlive a game or a zoom).
        if (_menuYetiMoving)
        {
            // This is the inverse of MoveCamera, so panning resumes from the exact place MenuYeti
            // left the camera without a jump.
            _baseCamPos = transform.position - transform.forward * _zoomRatio * distanceMaxZoom;
            _baseCamRotation = transform.rotation;
            _frameDisplacement = Vector3.zero;
            _velocity = Vector3.zero;
        }
        _menuYetiMoving = !MenuYeti.Instance.InGame || MenuYeti.Instance.ZoomingOnClimber;
        if (_menuYetiMoving)
        {
            return;
        }

        switch (_cameraControlState)
        {
            case ECameraControlState.E_INPUTS:
                if (_inputEnabled)
                {
                    // The smoothing time scales with the frame time (about 1 s at 50 fps), and the
                    // velocity carried in _velocity lets a pan glide on after input stops.
                    Vector3 velocityCorrection = Vector3.SmoothDamp(Vector3.zero, _frameDisplacement, ref _velocity, _smoothTime * 50f * Time.deltaTime);

                    _baseCamPos += velocityCorrection;

                    if (_clampInLimits)
                    {
                        _baseCamPos = ClampCameraInLimits(_baseCamPos);
                    }

                    _frameDisplacement = Vector3.zero;

                    // Cleared after the clamp so that, on the next frame without any Translate,
                    // ClampCameraInLimits springs the camera back inside.
                    _translating = false;

                    MoveCamera();
                }
                break;
            case ECameraControlState.E_MOVE_TO:

                if (_useCustomMoveToCefficient)
                {
                    // With the default coefficient of 2, a move takes 0.5 s.
                    _advancement += Time.deltaTime * _customMoveToCoefficient;
                }
                else
                {
                    _advancement += Time.deltaTime * moveToCoefficient;
                }

                // On completion _baseCamPos lands on _destPos, however far the last frame went.
                if (_advancement >= 1f)
                {
                    _baseCamPos = _destPos;
                    _useCustomMoveToCefficient = false;
                    _cameraControlState = ECameraControlState.E_INPUTS;
                    // The state is switched before the callback runs, so a callback that starts a
                    // new MoveTo or cutscene is not overwritten.
                    CallCallback();
                }
                else
                {
                    // SmoothStep eases in and out: at advancement 0.25 the camera has covered
                    // about 16% of the way.
                    _baseCamPos = Vector3.Lerp(_sourcePos, _destPos, Mathf.SmoothStep(0, 1, _advancement));
                }

                MoveCamera();
                break;

            case ECameraControlState.E_ANIMATION:
                var anim = _animation == null ? animation : _animation;
                // The callback fires once, after the clip ends, because CallCallback clears it;
                // the state stays E_ANIMATION until StopCutscene or MoveTo changes it.
                if (anim != null && !anim.isPlaying)
                {
                    CallCallback();
                }
                break;
        }

        // Runs in every state, including cutscenes, so shakes still play while the animation
        // drives the camera.
        ApplyCameraFxs(Time.deltaTime);

    }

    private void MoveCamera()
    {
        // Example: a zoom ratio of 0.5 with distanceMaxZoom 10 puts the camera 5 units forward of
        // _baseCamPos.
        _actualCamPos = _baseCamPos + transform.forward * _zoomRatio * distanceMaxZoom;

        transform.position = _actualCamPos;
        // The position is set afresh, so it no longer holds the last shake offset.
        oldCameraFxDisplacement = Vector3.zero;

        transform.rotation = _baseCamRotation;
    }

    private void CallCallback()
    {
        if (_targetingCallback != null)
        {
            // The field is cleared before the callback runs, so a callback that sets a new one
            // through MoveTo or PlayCutscene keeps it.
            var callback = _targetingCallback;

            _targetingCallback = null;

            callback();
        }
    }



    //moves the camera towards a given target according to its moveToCoefficient variable 
    //if custom is set at true it will override the regular coefficient used as a one shot
    public void MoveTo(Vector3 vTarget, float moveToCoefficient, Action callback)
    {
        // The coefficient overrides moveToCoefficient for this one move only.
        _useCustomMoveToCefficient = true;
        _customMoveToCoefficient = moveToCoefficient;
        MoveTo(vTarget, callback);
    }

    public void MoveTo(Vector3 vTarget)
    {
        MoveTo(vTarget, null);
    }

    public void MoveTo(Vector3 vTarget, Action callback)
    {
        //flush, no spring |-->
        _velocity = Vector3.zero;

        _targetingCallback = callback;
        _cameraControlState = ECameraControlState.E_MOVE_TO;

        // t is the distance along forward that takes the camera from the target's height to its
        // own, so the destination keeps the current height with the target in line along forward.
        // Example: forward.y -0.5, camera y 20, target y 0 gives t 40 and a destination at y 20.
        float t = (vTarget.y - _baseCamPos.y) / transform.forward.y;
        // A negative t would move the destination below the target's line of sight, so the camera
        // goes to the target point itself.
        t = t < 0 ? 0 : t;

        _advancement = 0f;

        _sourcePos = _baseCamPos;

        _destPos = vTarget - transform.forward * t;

        if (_clampInLimits)
        {
            // Destinations use the hard inner clamp, with no margin or spring, so the move ends
            // inside the limits.
            _destPos = ReallyClampInLimits(_destPos);
        }

        _frameDisplacement = Vector3.zero;
    }

    public void PlayCutscene(string animationName, Action callback)
    {

        var anim = _animation == null ? animation : _animation;

        // A missing animation or clip does not change the state; the error is logged and the
        // callback runs at once, so callers are never left waiting.
        if (anim != null && anim[animationName] != null)
        {
            _targetingCallback = callback;
            _cameraControlState = ECameraControlState.E_ANIMATION;
            anim.Play(animationName);
        }
        else
        {
            if (anim == null)
            {
                ValbezoDebug.LogError("[CameraController] Unable to find an animation object.");
                if (callback != null)
                    callback();
            }
            else
            {
                ValbezoDebug.LogError("[CameraController] Unable to find animation with name \"" + animationName + "\".");
                if (callback != null)
                    callback();
            }
        }
    }

    public void PlayCutscene(string animationName)
    {
        PlayCutscene(animationName, null);
    }

    public void StopCutscene()
    {
        (_animation == null ? animation : _animation).Stop();
        // Returning to input control puts the camera back on _baseCamPos and runs any pending
        // cutscene callback.
        _cameraControlState = ECameraControlState.E_INPUTS;
        MoveCamera();
        CallCallback();

    }


    public void Zoom(float ratio)
    {
        // Values outside [0, 1] are clamped.
        _zoomRatio = Mathf.Clamp01(ratio);
    }

    bool _translating;

    public void Translate(Vector3 vDisplacement)
    {
        // Input is dropped rather than queued when it cannot apply, so nothing builds up during a
        // move or a cutscene.
        if (InGameScene.Paused || _cameraControlState != ECameraControlState.E_INPUTS || !_inputEnabled)
            return;

        _translating = true;
        _frameDisplacement += vDisplacement;
    }

    /// <summary>
    /// While a pan is active, the camera may go up to _outerMargins past the limits. Once the pan
    /// stops, it springs back inside. Example: x 255 stays at 255 while panning, then eases toward
    /// 250.
    /// </summary>
    private Vector3 ClampCameraInLimits(Vector3 vSource)
    {
        Vector3 vExterior = new Vector3(
            Mathf.Clamp(vSource.x, rightLimit - _outerMargins, leftLimit + _outerMargins),
            vSource.y,
            Mathf.Clamp(vSource.z, topLimit - _outerMargins, botLimit + _outerMargins));

        Vector3 vInterior = new Vector3(
            Mathf.Clamp(vSource.x, rightLimit, leftLimit),
            vSource.y,
            Mathf.Clamp(vSource.z, topLimit, botLimit));

        // no clamp if is spring
        if (_translating)
        {
            return vExterior;
        }

        if (vExterior != vSource)
        {
            // If the camera went past the outer margin, it snaps to the margin, loses its pan
            // momentum and starts springing inward.
            _velocity = Vector3.zero;
            return Vector3.SmoothDamp(vExterior, vInterior, ref _velocitySpringClamp, _smoothTimeSpringClamp);
        }

        if (vInterior != vSource)
        {
            // If the camera is between the margin and the limit, it only springs inward and keeps
            // its pan velocity.
            return Vector3.SmoothDamp(vSource, vInterior, ref _velocitySpringClamp, _smoothTimeSpringClamp);
        }

        return vSource;
    }

    private Vector3 ReallyClampInLimits(Vector3 vSource)
    {
        // Always return interior value
        Vector3 vInterior = new Vector3(
            Mathf.Clamp(vSource.x, rightLimit, leftLimit),
            vSource.y,
            Mathf.Clamp(vSource.z, topLimit, botLimit));

        return vInterior;
    }

    //-------------------------Camera Fx-------------------------//
    List<CameraFx> _activeCameraFxs = new List<CameraFx>();
    Vector3 oldCameraFxDisplacement = Vector3.zero;

    public void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
    {
        AmortizedRandomShake fx = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration);
        _activeCameraFxs.Add(fx);
    }
    public void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration, float cameraDistanceAmortizement, Transform t)
    {
        AmortizedRandomShake fx = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration, cameraDistanceAmortizement, t, transform, false);
        _activeCameraFxs.Add(fx);
    }

    public AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
    {
        AmortizedRandomShake fx = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration, loop: true);
        _activeCameraFxs.Add(fx);
        return fx;
    }
    public AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration, float cameraDistanceAmortizement, Transform t)
    {
        AmortizedRandomShake fx = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration, cameraDistanceAmortizement, t, transform, true);
        _activeCameraFxs.Add(fx);
        return fx;
    }

    private void ApplyCameraFxs(float dt)
    {
        // Get rid of previous frame Fx

        transform.localPosition -= oldCameraFxDisplacement;

        // Get new frame Fx

        Vector3 vFxsDisplacement = Vector3.zero;

        // The offsets of all effects add up, so overlapping shakes combine.
        foreach (CameraFx f in _activeCameraFxs)
        {
            vFxsDisplacement += f.Update(dt);
        }

        // The offset is stored so the next frame can subtract exactly what was added, which keeps
        // the shake from drifting the camera.
        oldCameraFxDisplacement = vFxsDisplacement;

        transform.localPosition += vFxsDisplacement;

        // Finished effects are removed after this frame's offset, so their last Update still
        // counts.
        _activeCameraFxs.RemoveAll(fx => fx.IsFinished);
    }
}
