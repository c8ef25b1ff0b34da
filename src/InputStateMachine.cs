// The studio's gesture state machine: reads finger 0 (touch, or the mouse) each frame and turns it into tap, drag and long press states.
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputStateMachine : MonoBehaviour
{
	// Only finger 0 is read, so the two-finger DOUBLE_* states are never entered.
	public enum EInputState
	{
		NONE,
		TAP,
		DRAG,
		LONG_PRESS_LOADING,
		DOUBLE_LONG_PRESS_LOADING,
		DOUBLE_DRAG
	}

	// Why a state was left: the finger went down, moved past the threshold, held still long enough, or was lifted.
	public enum EInputStateTransition
	{
		FINGER_DOWN,
		FINGER_MOVED,
		FINGER_STEADY,
		FINGER_UP
	}

	public enum EInputType
	{
		TOUCH,
		MOUSE
	}

	public class InputState
	{
		// Handlers get (sender, from, transition, to); leaving handlers run before the entering ones.
		public event Action<InputState, EInputState, EInputStateTransition, EInputState> enteringState;
		public event Action<InputState, EInputState, EInputStateTransition, EInputState> leavingState;

		// Seconds the finger must stay still in this state before FINGER_STEADY moves on.
		public float SteadyDuration { get; set; }

		public EInputState State { get; private set; }

		public InputState(EInputState state, float steadyDuration)
		{
			State = state;
			SteadyDuration = steadyDuration;
		}

		internal void RaiseLeaving(EInputStateTransition transition, EInputState to)
		{
			if (leavingState != null)
			{
				leavingState(this, State, transition, to);
			}
		}

		internal void RaiseEntering(EInputState from, EInputStateTransition transition)
		{
			if (enteringState != null)
			{
				enteringState(this, from, transition, State);
			}
		}
	}

	public event Action<Vector2, EInputState> updatingStateMachine;
	public event Action<Vector2> beganPositionChanged;
	public static event Action<EInputType, EInputType> inputHasChanged;

	private static InputStateMachine _instance;
	private static EInputType _currentInputType = EInputType.TOUCH;

	// Screen pixels the finger may travel from where it went down before it counts as moving.
	[SerializeField]
	private float _moveThreshold = 10f;
	// Seconds a still finger stays a tap before it becomes a long press.
	[SerializeField]
	private float _tapSteadyDuration = 0.3f;

	private readonly Dictionary<EInputState, InputState> _states = new Dictionary<EInputState, InputState>();
	private EInputState _current = EInputState.NONE;
	private Vector2 _anchorPosition;
	private float _timeInState;

	// Created on first use when the scene holds none.
	public static InputStateMachine Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("InputStateMachine").AddComponent<InputStateMachine>();
			}
			return _instance;
		}
	}

	public static EInputType CurrentInputType
	{
		get { return _currentInputType; }
	}

	public InputState this[EInputState state]
	{
		get { return _states[state]; }
	}

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		foreach (EInputState state in Enum.GetValues(typeof(EInputState)))
		{
			_states[state] = new InputState(state, state == EInputState.TAP ? _tapSteadyDuration : 1f);
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private void Update()
	{
		bool down, began, ended;
		Vector2 position;
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			position = touch.position;
			began = touch.phase == TouchPhase.Began;
			ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			down = true;
			SetInputType(EInputType.TOUCH);
		}
		else
		{
			position = Input.mousePosition;
			began = Input.GetMouseButtonDown(0);
			ended = Input.GetMouseButtonUp(0);
			down = began || ended || Input.GetMouseButton(0);
			if (down)
			{
				SetInputType(EInputType.MOUSE);
			}
		}

		if (!down)
		{
			// The finger is gone without a release frame.
			if (_current != EInputState.NONE)
			{
				ChangeState(EInputState.NONE, EInputStateTransition.FINGER_UP);
			}
			return;
		}

		// The began and release frames report their position before the state changes, other frames after it, so a
		// gesture's handlers read the cursor where the finger began (drag start) and where it was lifted.
		if (began || _current == EInputState.NONE)
		{
			if (_current != EInputState.NONE)
			{
				ChangeState(EInputState.NONE, EInputStateTransition.FINGER_UP);
			}
			RaiseUpdating(position);
			if (ended)
			{
				return;
			}
			_anchorPosition = position;
			if (beganPositionChanged != null)
			{
				beganPositionChanged(position);
			}
			ChangeState(EInputState.TAP, EInputStateTransition.FINGER_DOWN);
			return;
		}

		if (ended)
		{
			RaiseUpdating(position);
			ChangeState(EInputState.NONE, EInputStateTransition.FINGER_UP);
			return;
		}

		_timeInState += Time.deltaTime;
		bool moved = (position - _anchorPosition).magnitude > _moveThreshold;
		bool steady = _timeInState >= _states[_current].SteadyDuration;
		switch (_current)
		{
			case EInputState.TAP:
				if (moved)
				{
					ChangeState(EInputState.DRAG, EInputStateTransition.FINGER_MOVED);
				}
				else if (steady)
				{
					ChangeState(EInputState.LONG_PRESS_LOADING, EInputStateTransition.FINGER_STEADY);
				}
				break;
			case EInputState.LONG_PRESS_LOADING:
				// Loaded (steady) or interrupted (moved), the press goes on as a drag until the finger is lifted.
				if (moved)
				{
					ChangeState(EInputState.DRAG, EInputStateTransition.FINGER_MOVED);
				}
				else if (steady)
				{
					ChangeState(EInputState.DRAG, EInputStateTransition.FINGER_STEADY);
				}
				break;
		}
		RaiseUpdating(position);
	}

	private void RaiseUpdating(Vector2 position)
	{
		if (updatingStateMachine != null)
		{
			updatingStateMachine(position, _current);
		}
	}

	private void ChangeState(EInputState to, EInputStateTransition transition)
	{
		EInputState from = _current;
		_current = to;
		_timeInState = 0f;
		_states[from].RaiseLeaving(transition, to);
		_states[to].RaiseEntering(from, transition);
	}

	private static void SetInputType(EInputType type)
	{
		if (type == _currentInputType)
		{
			return;
		}
		EInputType old = _currentInputType;
		_currentInputType = type;
		if (inputHasChanged != null)
		{
			inputHasChanged(old, type);
		}
	}
}
