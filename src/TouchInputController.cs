/*
 * Turns camera slide gestures and the Horizontal and Vertical axes into CameraController.Translate
 * calls each Update, and eases a zoom toggle into CameraController.Zoom. Slide handlers subscribed
 * to InGameInputController.cameraEvents add cursor motion into _diff between frames; Update
 * converts it to a pan and clears it. A slide takes priority over axis input. The subscriptions
 * are removed on the scene exit event, or on destroy if that never came.
 */
using UnityEngine;

public class TouchInputController : MonoBehaviour
{
    [SerializeField]
    public float XSpeed = 10.0f;

    [SerializeField]
    public float YSpeed = 10.0f;

    [SerializeField]
    public float ZSpeed = 10.0f;

    [SerializeField]
    public float speedModifierCoefficient = 1f;

    /// <summary>
    /// Axis input is scaled by this and by Time.deltaTime, so keyboard and gamepad panning does not
    /// depend on frame rate, unlike slides.
    /// </summary>
    private float _gamepadAndKeyboardCoefficient = 500f;

    public float XTarget = 4.0f;
    public float YTarget;
    public float ZTarget = -70.0f;

    private CameraController _cameraController;

    private Vector2 _last = Vector2.zero;
    private Vector2 _diff = Vector2.zero;

    private bool _slidingFinger = false;

    private float _dezoomTarget = 0f;
    private bool _zooming = false;
    private float _localZoomingRatio = 0f;
    private float _zoomVelocity;

    private bool _listeningInputs;

    private bool _registeredOnExitScene;
    private void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    // Use this for initialization
    void Start()
    {
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        _cameraController = GetComponent<CameraController>();
        EnableCameraInputs(true);
    }

    void Update()
    {
        if (InGameScene.Paused)
            return;

        Vector3 translation = new Vector3();

        // Slide ------------------------
        if (_slidingFinger)
        {
            // _diff is last minus current, so the pan follows the finger. Example: a cursor move
            // of +3 on x with XSpeed 10 and a coefficient of 1 gives +30 on x; screen y maps onto
            // world z.
            translation.x = -_diff.x * speedModifierCoefficient * XSpeed;
            translation.y = 0;
            translation.z = -_diff.y * speedModifierCoefficient * ZSpeed;
            _cameraController.Translate(translation);
        }
        else if (_listeningInputs)
        {
            // Read only while listening and not sliding, so axis input stops once camera inputs
            // are disabled.
            float inputX = Input.GetAxis("Horizontal");
            float inputY = Input.GetAxis("Vertical");

            if (inputX != 0f || inputY != 0f)
            {
                translation.x = -inputX * speedModifierCoefficient * _gamepadAndKeyboardCoefficient * XSpeed * Time.deltaTime;
                translation.y = 0;
                translation.z = -inputY * speedModifierCoefficient * _gamepadAndKeyboardCoefficient * ZSpeed * Time.deltaTime;
                _cameraController.Translate(translation);
            }
        }

        // Each frame's slide motion is used once; later OnSlideMove calls start adding from zero.
        _diff = Vector3.zero;

        // Zoom ------------------------
        if (_zooming)
        {
            _dezoomTarget = 1f;
        }
        else
        {
            _dezoomTarget = 0f;
        }
        // Eases over about 0.5 s toward 0 or 1, and Zoom is called every frame even when the value
        // has settled.
        _localZoomingRatio = Mathf.SmoothDamp(_localZoomingRatio, _dezoomTarget, ref _zoomVelocity, 0.5f);

        _cameraController.Zoom(_localZoomingRatio);
    }

    private void OnStartExitScene()
    {
        EnableCameraInputs(false);
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    public void ToggleZoom()
    {
        if (InGameScene.Paused)
            return;

        _zooming = !_zooming;
    }

    public void GoTo(Vector3 vTarget)
    {
        // Moves are ignored while camera inputs are disabled.
        if (_listeningInputs)
        {
            _cameraController.MoveTo(vTarget);
        }
    }

    public void EnableCameraInputs(bool enable)
    {
        InGameInputController inputs = InGameInputController.Instance;
        if (inputs == null)
        {
            ValbezoDebug.LogError("[TouchInputController] No Input dispatcher!!!");
            return;
        }
        // The guards make repeated enable or disable calls safe, so handlers are never subscribed
        // twice or removed when absent.
        if (enable && !_listeningInputs)
        {
            inputs.cameraEvents.begin += OnSlideBegin;
            inputs.cameraEvents.move += OnSlideMove;
            inputs.cameraEvents.end += OnSlideEnd;
            // A cancelled gesture ends the slide just like a normal release.
            inputs.cameraEvents.cancel += OnSlideEnd;
            _listeningInputs = true;
        }
        else if (!enable && _listeningInputs)
        {
            inputs.cameraEvents.begin -= OnSlideBegin;
            inputs.cameraEvents.move -= OnSlideMove;
            inputs.cameraEvents.end -= OnSlideEnd;
            inputs.cameraEvents.cancel -= OnSlideEnd;
            _listeningInputs = false;
        }
    }


    private bool OnSlideBegin()
    {
        _slidingFinger = true;
        // Starting from the gesture's start position and calling OnSlideMove counts the motion
        // made before the begin event arrived.
        _last = InGameCursor.Instance.CenteredScreenSpacePositionOnBeganGesture;
        OnSlideMove();
        return true;
    }

    private void OnSlideMove()
    {

        Vector2 curr = InGameCursor.Instance.CenteredScreenSpacePosition;
        _diff += (_last - curr);
        _last = curr;
    }

    private void OnSlideEnd()
    {
        _slidingFinger = false;
    }
}
