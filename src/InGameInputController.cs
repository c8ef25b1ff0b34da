/*
 * Turns the low-level gesture states of InputStateMachine into game-level gestures (tap, camera
 * drag, simple long press, double long press, double slide) and publishes them through the public
 * event groups. Each entering-state handler first checks that no gesture is running. It then asks
 * the matching group's Begin whether a listener accepts the gesture, and if so records it in
 * _currentInGameState and subscribes a one-shot leaving-state handler that later raises
 * FinishLoading, End or Cancel. While a gesture is active, each state machine update inside
 * PlayableRect raises Move on the active group. ResetContext is the common teardown: it removes
 * whatever leaving handler is pending and ends or cancels the gesture, and it runs on pause, on
 * scene exit and whenever the gesture leaves PlayableRect.
 */
using System;
using UnityEngine;

public class InGameInputController : MonoBehaviour
{
  /// <summary>
  /// Game-level gesture being tracked; each value other than NONE has the leaving-state handler(s)
  /// that ResetContext removes for it, so adding a value means adding its case there too.
  /// </summary>
  private enum EInGameState
  {
    NONE,
    DRAG_CAMERA,
    LOAD_LONG_PRESS,
    DRAG_LONG_PRESS,
    LOAD_DOUBLE_LONG_PRESS,
    DOUBLE_DRAG_DOUBLE_LONG_PRESS,
    SIMPLE_DRAG_DOUBLE_LONG_PRESS,
    DRAG_DOUBLE_SLIDE
  }

  /// <summary>
  /// NONE means no gesture is in progress; the entering handlers refuse to start a gesture while
  /// this holds anything else.
  /// </summary>
  private InGameInputController.EInGameState _currentInGameState;
  /// <summary>
  /// Last input state seen by OnStateMachineUpdate, compared with the next one so Move is raised
  /// only on change.
  /// </summary>
  private InputStateMachine.EInputState _previousState;

  /// <summary>
  /// True between Start and OnStartExitScene, so OnDestroy unsubscribes only when the scene-exit
  /// path has not already done so.
  /// </summary>
  private bool _registeredOnExitScene;

  /// <summary>
  /// Wraps a single tap event; Tap does nothing when nobody subscribes.
  /// </summary>
  public class PonctualEvents
  {
    public event Action tap;
    public void Tap()
    {
      if (this.tap != null)
        this.tap();
    }
  }
  /// <summary>
  /// Begin returns the subscriber's answer on whether the slide starts, or false with no
  /// subscriber; with several subscribers a multicast Func returns the last one's result.
  /// </summary>
  public class SlidingEvents
  {
    public event Func<bool> begin;
    public event Action move;
    public event Action end;
    public event Action cancel;
    public bool Begin()
    {
      if (begin != null)
        return begin();
      return false;
    }

    public void Move()
    {
      if (move != null)
        move();
    }
    public void End()
    {
      if (end != null)
        end();
    }
    public void Cancel()
    {
      if (cancel != null)
        cancel();
    }
  }
  /// <summary>
  /// Begin returns the loading time a listener wants, or -1 with no subscriber; callers start
  /// loading only when the value is above zero, so 0 also refuses the gesture. After loading,
  /// FinishLoading is raised, then Move until End or Cancel.
  /// </summary>
  public class LoadingThenSlidingEvents
  {
    public event Func<float> begin;
    public event Action finishLoading;
    public event Action move;
    public event Action end;
    public event Action cancel;
    public float Begin()
    {
      if (begin != null)
        return begin();
      return -1f;
    }

    public void FinishLoading()
    {
      if (finishLoading != null)
        finishLoading();
    }

    public void Move()
    {
      if (move != null)
        move();
    }
    public void End()
    {
      if (end != null)
        end();
    }
    public void Cancel()
    {
      if (cancel != null)
        cancel();
    }
  }

  public PonctualEvents           weaponTapEvents = new PonctualEvents();
  public SlidingEvents            cameraEvents = new SlidingEvents();
  /// <summary>
  /// Simple and double long press share this event shape but are driven from different input
  /// states, LONG_PRESS_LOADING and DOUBLE_LONG_PRESS_LOADING.
  /// </summary>
  public LoadingThenSlidingEvents weaponSimpleLongPressEvents = new LoadingThenSlidingEvents();
  public LoadingThenSlidingEvents weaponDoubleLongPressEvents = new LoadingThenSlidingEvents();
  /// <summary>
  /// Raised instead of weaponTapEvents when the tap ends with the cursor on the contextual power.
  /// </summary>
  public PonctualEvents           weaponDoubleLongPressTapEvents = new PonctualEvents();
  public SlidingEvents            weaponDoubleSlideEvents = new SlidingEvents();

  /// <summary>
  /// Position from the previous update; ShouldNotBeganProcessGesture also reads it, so a new
  /// gesture is judged by where the last update saw it.
  /// </summary>
  private Vector2 _previousGesturePosition = Vector2.zero;

  /// <summary>
  /// Static, so every instance shares it; gestures outside it are torn down and none may start
  /// there.
  /// </summary>
  public static Rect PlayableRect
  {
    get { return InGameInputController._playableRect; }
    set { InGameInputController._playableRect = value; }
  }

  /// <summary>
  /// Starts at the origin with a very large width and height; Rect.Contains includes the min edge
  /// and excludes the max, so until this is set any point with non-negative coordinates passes.
  /// </summary>
  private static Rect                   _playableRect = new Rect(0f, 0, 1e12f, 1e17f);
  /// <summary>
  /// Set in Awake and dismissed and cleared in OnDestroy; Instance returns null outside that
  /// window.
  /// </summary>
  private static InGameScene.InGameSceneAccessor _accessor = null;

  private void OnDestroy()
  {
    // Removes the scene and state machine subscriptions if the scene-exit event has not already
    // done it, so no handler stays registered after destruction.
    if (_registeredOnExitScene)
      OnStartExitScene();

    _accessor.DismissAccessor();
    _accessor = null;
  }

  public static InGameInputController Instance
  {
    get { return (_accessor == null) ? null : _accessor.InGameSceneInstance.InGameInputControllerInstance; }
  }

  private void Awake()
  {
    // Registers this instance on the scene; Instance reads it back through the same accessor.
    _accessor = InGameScene.GetInGameSceneAccessor();
    _accessor.InGameSceneInstance.InGameInputControllerInstance = this;
  }

  private void Start()
  {
    InGameCursor.Instance.Init(GetComponent<Camera>());
    // Pausing tears down any gesture in progress through ResetContext.
    InGameScene.PauseEvent += ResetContext;
    InGameScene.ResumeEvent += OnResume;
    InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
    _registeredOnExitScene = true;

    // Only the entering handlers and the tap's leaving handler stay subscribed for the
    // controller's lifetime; each gesture's leaving handlers are added and removed as it starts
    // and finishes.
    var stateMachine = InputStateMachine.Instance;
    stateMachine.updatingStateMachine += OnStateMachineUpdate;
    stateMachine.beganPositionChanged += OnStateMachineBeganPositionReseted;
    stateMachine[InputStateMachine.EInputState.TAP].leavingState += OnLeaveTap;
    stateMachine[InputStateMachine.EInputState.DRAG].enteringState += OnEnteringDrag;
    stateMachine[InputStateMachine.EInputState.LONG_PRESS_LOADING].enteringState += OnEnteringSimpleLongPressLoading;
    stateMachine[InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING].enteringState += OnEnteringDoubleLongPressLoading;
    stateMachine[InputStateMachine.EInputState.DOUBLE_DRAG].enteringState += OnEnteringDoubleDrag;
  }

  private void OnStateMachineUpdate(Vector2 gesturePosition, InputStateMachine.EInputState eCurrentState)
  {
    // A finger that stays still in the same input state produces no Move events.
    var hasChanged = _previousGesturePosition != gesturePosition || _previousState != eCurrentState;
    var isInPlayableRect = _playableRect.Contains(gesturePosition);
    // Leaving the playable area ends or cancels the active gesture; with no gesture this just
    // keeps the state at NONE.
    if (!isInPlayableRect)
      ResetContext();

    if (hasChanged && isInPlayableRect)
    {
      // The cursor target is recomputed before Move so listeners work from the new position.
      InGameCursor.Instance.ComputeInGameTarget(gesturePosition);

      // The loading and dragging phases of a long press raise Move on the same group, so listeners
      // get movement during loading too.
      switch (_currentInGameState)
      {
        case EInGameState.DRAG_CAMERA:
          cameraEvents.Move();
          break;
        case EInGameState.LOAD_LONG_PRESS:
        case EInGameState.DRAG_LONG_PRESS:
          weaponSimpleLongPressEvents.Move();
          break;
        case EInGameState.LOAD_DOUBLE_LONG_PRESS:
        case EInGameState.DOUBLE_DRAG_DOUBLE_LONG_PRESS:
        case EInGameState.SIMPLE_DRAG_DOUBLE_LONG_PRESS:
          weaponDoubleLongPressEvents.Move();
          break;
        case EInGameState.DRAG_DOUBLE_SLIDE:
          weaponDoubleSlideEvents.Move();
          break;
        default:
          break;
      }
    }

    // Stored even outside the playable rect, which is what makes ShouldNotBeganProcessGesture
    // refuse gestures beginning there.
    _previousGesturePosition = gesturePosition;
    _previousState = eCurrentState;
  }

  /// <summary>
  /// Forwards a reset of the gesture's starting position to the cursor; the position argument
  /// itself is not used.
  /// </summary>
  private void OnStateMachineBeganPositionReseted(Vector2 position)
  {
    InGameCursor.Instance.ResetBeganPosition();
  }

  /// <summary>
  /// Mirror of Start: removes every subscription Start added and clears the flag so OnDestroy does
  /// not repeat it.
  /// </summary>
  private void OnStartExitScene()
  {
    InGameScene.PauseEvent -= ResetContext;
    InGameScene.ResumeEvent -= OnResume;
    InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
    _registeredOnExitScene = false;
    // Closes any running gesture so listeners get a final End or Cancel before the state machine
    // handlers are removed.
    ResetContext();
    var stateMachine = InputStateMachine.Instance;

    stateMachine.updatingStateMachine -= OnStateMachineUpdate;
    stateMachine.beganPositionChanged -= OnStateMachineBeganPositionReseted;
    stateMachine[InputStateMachine.EInputState.TAP].leavingState -= OnLeaveTap;
    stateMachine[InputStateMachine.EInputState.DRAG].enteringState -= OnEnteringDrag;
    stateMachine[InputStateMachine.EInputState.LONG_PRESS_LOADING].enteringState -= OnEnteringSimpleLongPressLoading;
    stateMachine[InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING].enteringState -= OnEnteringDoubleLongPressLoading;
    stateMachine[InputStateMachine.EInputState.DOUBLE_DRAG].enteringState -= OnEnteringDoubleDrag;
  }

  /// <summary>
  /// Forced teardown: removes the leaving handler the current gesture subscribed, then raises
  /// Cancel, or End for the double long press states; the state always ends as NONE.
  /// </summary>
  private void ResetContext()
  {
    switch (_currentInGameState)
    {
      case EInGameState.DRAG_CAMERA:
        InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingCameraDrag;
        cameraEvents.Cancel();
        break;
      case EInGameState.LOAD_LONG_PRESS:
        InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState -= OnLeavingSimpleLongPressLoading;
        weaponSimpleLongPressEvents.Cancel();
        break;
      case EInGameState.DRAG_LONG_PRESS:
        InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingSimpleLongPressDrag;
        weaponSimpleLongPressEvents.Cancel();
        break;
      case EInGameState.LOAD_DOUBLE_LONG_PRESS:
        InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING].leavingState -= OnLeavingDoubleLongPressLoading;
        weaponDoubleLongPressEvents.Cancel();
        break;
      case EInGameState.DOUBLE_DRAG_DOUBLE_LONG_PRESS:
        InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState -= OnLeavingDoubleLongPressDoubleDrag;
        weaponDoubleLongPressEvents.End(); // Do not cancel the previous enter state because we launched the weapon
        break;
      case EInGameState.SIMPLE_DRAG_DOUBLE_LONG_PRESS:
        // This state is entered by a drag or by a press still loading on the contextual power.
        InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState -= OnLeavingSimpleLongPressLoadingOnContextualPower;
        // Both possible leaving handlers are removed because the gesture may be in either phase
        // when reset.
        InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingDoubleLongPressSimpleDrag;
        weaponDoubleLongPressEvents.End(); // Do not cancel the previous enter state because we launched the weapon
        break;
      case EInGameState.DRAG_DOUBLE_SLIDE:
        InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState -= OnLeavingDoubleSlideDrag;
        weaponDoubleSlideEvents.Cancel();
        break;
    }
    _currentInGameState = EInGameState.NONE;
  }

  private void OnResume()
  {
  }

  /// <summary>
  /// Shared guard: a new gesture is refused while the scene is paused, while another gesture is
  /// active, or when the last update position lay outside PlayableRect.
  /// </summary>
  private bool ShouldNotBeganProcessGesture()
  {
    return InGameScene.Paused ||
      _currentInGameState != EInGameState.NONE ||
      !_playableRect.Contains(_previousGesturePosition);
  }

  // ============================================================================================================================= TAP
  private void OnLeaveTap(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    if (ShouldNotBeganProcessGesture())
      return;

    // A transition from TAP into any state other than NONE raises nothing; the cursor's current
    // position chooses the contextual-power tap or the weapon tap.
    if (toState == InputStateMachine.EInputState.NONE)
    {
      if (InGameCursor.Instance.IsOnContextualPower)
        weaponDoubleLongPressTapEvents.Tap();
      else
        weaponTapEvents.Tap();
    }
  }


  // ========================================================================================================= DRAG DRAG DRAG DRAG DRAG
  private void OnEnteringDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    if (ShouldNotBeganProcessGesture())
      return;

    // A drag that began on the contextual power becomes the double long press drag without asking
    // camera listeners, and OnLeavingDoubleLongPressSimpleDrag closes it. Otherwise camera
    // listeners decide through Begin, and a refusal leaves the state NONE so the drag is ignored.
    if (InGameCursor.Instance.WasOnContextualPowerOnBeganGesture)
    {
      InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState += OnLeavingDoubleLongPressSimpleDrag;
      _currentInGameState = EInGameState.SIMPLE_DRAG_DOUBLE_LONG_PRESS;
    }
    else if (cameraEvents.Begin())
    {
      // Enable Camera movements
      InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState += OnLeavingCameraDrag;
      _currentInGameState = EInGameState.DRAG_CAMERA;
    }
  }

  /// <summary>
  /// One-shot: it unsubscribes itself first, so each camera drag gets exactly one End.
  /// </summary>
  private void OnLeavingCameraDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingCameraDrag;
    _currentInGameState = EInGameState.NONE;
    cameraEvents.End();
  }


  // ============================================================================= SIMPLE LONG PRESS SIMPLE LONG PRESS SIMPLE LONG PRESS
  private void OnLeavingSimpleLongPressLoadingOnContextualPower(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState -= OnLeavingSimpleLongPressLoadingOnContextualPower;

    // If the press turns into a drag, the state stays SIMPLE_DRAG_DOUBLE_LONG_PRESS and the drag's
    // leaving handler takes over; any other exit returns to NONE without raising an event.
    if (toState == InputStateMachine.EInputState.DRAG)
    {
      InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState += OnLeavingDoubleLongPressSimpleDrag;
    }
    else
    {
      _currentInGameState = EInGameState.NONE;
    }
  }

  private void OnEnteringSimpleLongPressLoading(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    if (ShouldNotBeganProcessGesture())
      return;
    
    if (InGameCursor.Instance.WasOnContextualPowerOnBeganGesture)
    {
      // On the contextual power the loading delay is set to 0 and no long press listener is asked;
      // the gesture is tracked as the double long press drag from the start.
      InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].SteadyDuration = 0;
      InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState += OnLeavingSimpleLongPressLoadingOnContextualPower;
      _currentInGameState = EInGameState.SIMPLE_DRAG_DOUBLE_LONG_PRESS;
    }else{

      // Example: a listener returning 0.8 sets SteadyDuration to 0.8 and enters LOAD_LONG_PRESS;
      // with no listener Begin returns -1 and the press is ignored. SteadyDuration belongs to the
      // shared state, so each begin overwrites the last value.
      var duration = weaponSimpleLongPressEvents.Begin();
      if (duration > 0)
      {
        // Beginning of long press loading
        InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].SteadyDuration = duration;
        InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState += OnLeavingSimpleLongPressLoading;
        _currentInGameState = EInGameState.LOAD_LONG_PRESS;
      }
      else
      {
        _currentInGameState = EInGameState.NONE;
      }
    }

  }

  /// <summary>
  /// One-shot: only a FINGER_STEADY transition counts as finished loading and moves the gesture
  /// into its drag phase; any other word out of LONG_PRESS_LOADING cancels it.
  /// </summary>
  private void OnLeavingSimpleLongPressLoading(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState -= OnLeavingSimpleLongPressLoading;

    // Notify only if the event was not canceled
    if (word == InputStateMachine.EInputStateTransition.FINGER_STEADY)
    {
      // The drag handler and state are set before FinishLoading, so the controller is already in
      // the drag phase while listeners run.
      InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState += OnLeavingSimpleLongPressDrag;
      _currentInGameState = EInGameState.DRAG_LONG_PRESS;
      weaponSimpleLongPressEvents.FinishLoading();
    }
    else
    {
      _currentInGameState = EInGameState.NONE;
      weaponSimpleLongPressEvents.Cancel();
    }
  }

  private void OnLeavingSimpleLongPressDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingSimpleLongPressDrag;
    // Leaving the drag by FINGER_STEADY or FINGER_MOVED cancels the weapon; any other transition
    // word ends it.
    if (word != InputStateMachine.EInputStateTransition.FINGER_STEADY &&
        word != InputStateMachine.EInputStateTransition.FINGER_MOVED)
    {
      _currentInGameState = EInGameState.NONE;
      weaponSimpleLongPressEvents.End();
    }
    else
    {
      _currentInGameState = EInGameState.NONE;
      weaponSimpleLongPressEvents.Cancel();
    }
  }

  // ==================================================================================== DOUBLE LONG PRESS
  private void OnEnteringDoubleLongPressLoading(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    if (ShouldNotBeganProcessGesture())
      return;
    
    // Same pattern as the simple long press, on DOUBLE_LONG_PRESS_LOADING and without a
    // contextual-power branch; a result of 0 or less leaves the state NONE.
    var duration = weaponDoubleLongPressEvents.Begin();
    if (duration > 0)
    {
      // Beginning of long press loading
      InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING].SteadyDuration = duration;
      InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING].leavingState += OnLeavingDoubleLongPressLoading;
      _currentInGameState = EInGameState.LOAD_DOUBLE_LONG_PRESS;
    }
    else
    {
      _currentInGameState = EInGameState.NONE;
    }
  }

  /// <summary>
  /// One-shot: FINGER_STEADY finishes loading and moves to the double drag phase; any other word
  /// cancels.
  /// </summary>
  private void OnLeavingDoubleLongPressLoading(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING].leavingState -= OnLeavingDoubleLongPressLoading;

    // Notify only if the event was not canceled
    if (word == InputStateMachine.EInputStateTransition.FINGER_STEADY)
    {
      // Subscribed before FinishLoading, as in the simple long press.
      InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState += OnLeavingDoubleLongPressDoubleDrag;
      _currentInGameState = EInGameState.DOUBLE_DRAG_DOUBLE_LONG_PRESS;
      weaponDoubleLongPressEvents.FinishLoading();
    }
    else
    {
      _currentInGameState = EInGameState.NONE;
      weaponDoubleLongPressEvents.Cancel();
    }
  }

  private void OnLeavingDoubleLongPressDoubleDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState -= OnLeavingDoubleLongPressDoubleDrag;

    // Same rule as the simple long press drag: FINGER_STEADY or FINGER_MOVED cancels, any other
    // word ends.
    if (word != InputStateMachine.EInputStateTransition.FINGER_STEADY &&
        word != InputStateMachine.EInputStateTransition.FINGER_MOVED)
    {
      _currentInGameState = EInGameState.NONE;
      weaponDoubleLongPressEvents.End();
    }
    else
    {
      _currentInGameState = EInGameState.NONE;
      weaponDoubleLongPressEvents.Cancel();
    }
  }

  /// <summary>
  /// Closes a drag begun on the contextual power, whether entered through OnEnteringDrag or handed
  /// over from the loading phase, with the same cancel and end rule.
  /// </summary>
  private void OnLeavingDoubleLongPressSimpleDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingDoubleLongPressSimpleDrag;

    if (word != InputStateMachine.EInputStateTransition.FINGER_STEADY &&
        word != InputStateMachine.EInputStateTransition.FINGER_MOVED)
    {
      _currentInGameState = EInGameState.NONE;
      weaponDoubleLongPressEvents.End();
    }
    else
    {
      _currentInGameState = EInGameState.NONE;
      weaponDoubleLongPressEvents.Cancel();
    }
  }

  // =================================================================================================== DOUBLE DRAG
  private void OnEnteringDoubleDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    if (ShouldNotBeganProcessGesture())
      return;
    
    // A refused double drag leaves the state NONE and gets no Move events.
    if (weaponDoubleSlideEvents.Begin())
    {
      InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState += OnLeavingDoubleSlideDrag;
      _currentInGameState = EInGameState.DRAG_DOUBLE_SLIDE;
    }
  }

  /// <summary>
  /// One-shot: any exit from DOUBLE_DRAG ends the slide; only ResetContext cancels it.
  /// </summary>
  private void OnLeavingDoubleSlideDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
  {
    InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState -= OnLeavingDoubleSlideDrag;
    _currentInGameState = EInGameState.NONE;
    weaponDoubleSlideEvents.End();
  }
}
