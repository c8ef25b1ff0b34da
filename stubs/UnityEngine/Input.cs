// Stand-in for the Unity engine: Input (finger 0 and keys set by the host through Engine, mouse view of the finger).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		static bool _hasTouch, _hasPending;
		static Touch _touch, _pending;
		static Vector3 _mousePosition;
		static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _held = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();

		/// <summary>
		/// The flag is stored but read by nothing: this stub only ever holds one touch, finger 0,
		/// whereas Unity reports every finger while multi-touch is enabled.
		/// </summary>
		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return _hasTouch ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index != 0 || !_hasTouch) throw new System.ArgumentException("Index out of bounds.");
			return _touch;
		}
		public static Touch[] touches { get { return _hasTouch ? new[] { _touch } : new Touch[0]; } }
		public static Vector3 mousePosition { get { return _mousePosition; } }
		static bool TouchDown { get { return _hasTouch && _touch.phase != TouchPhase.Ended && _touch.phase != TouchPhase.Canceled; } }
		public static bool GetMouseButton(int button) { return button == 0 && TouchDown; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && _hasTouch && _touch.phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && _hasTouch && !TouchDown; }
		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		public static bool anyKeyDown { get { return _down.Count > 0 || GetMouseButtonDown(0); } }
		/// <summary>
		/// Always 0 in this stub for any name, unlike Unity, which returns the value of the named
		/// axis from the input settings and throws an ArgumentException for a name that is not set
		/// up.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }

		internal static void SetTouch(Vector2 position, TouchPhase phase)
		{
			_pending = new Touch { fingerId = 0, position = position, phase = phase, tapCount = 1 };
			_hasPending = true;
		}
		internal static void PressKey(KeyCode key) { _pressed.Add(key); }

		// Called at the start of each frame: the pending touch takes effect, or the finger stays still, or leaves.
		internal static void NextFrame()
		{
			if (_hasPending)
			{
				Vector2 previous = _hasTouch && _pending.phase != TouchPhase.Began ? _touch.position : _pending.position;
				_touch = _pending;
				_touch.deltaPosition = _touch.position - previous;
				_hasTouch = true;
				_hasPending = false;
			}
			else if (_hasTouch)
			{
				if (_touch.phase == TouchPhase.Ended || _touch.phase == TouchPhase.Canceled) _hasTouch = false;
				else { _touch.phase = TouchPhase.Stationary; _touch.deltaPosition = Vector2.zero; }
			}
			if (_hasTouch)
			{
				_touch.deltaTime = Time.unscaledDeltaTime;
				_mousePosition = new Vector3(_touch.position.x, _touch.position.y, 0f);
			}
			_up.Clear();
			_up.UnionWith(_held);
			_held.Clear();
			_down.Clear();
			_down.UnionWith(_pressed);
			_held.UnionWith(_pressed);
			_up.ExceptWith(_held);
			_pressed.Clear();
		}

		internal static void ResetState()
		{
			_hasTouch = _hasPending = false;
			_mousePosition = Vector3.zero;
			_pressed.Clear(); _down.Clear(); _held.Clear(); _up.Clear();
		}
	}
}
