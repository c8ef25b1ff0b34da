// Stand-in for the Unity engine: legacy Animation (clip states with time, speed, weight and end; nothing is sampled).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object
	{
		/// <summary>
		/// Settable in this stub; in Unity a clip's length is read-only and comes from its curves.
		/// </summary>
		public float length { get; set; }
		public float frameRate { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationClip() { frameRate = 30f; }
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation _owner;
		internal float _fadeTarget, _fadeSpeed;
		internal bool _fading;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }

		internal void Stop()
		{
			enabled = false;
			_fading = false;
			time = 0f;
		}

		internal void Advance(float dt)
		{
			if (_fading)
			{
				weight = Mathf.MoveTowards(weight, _fadeTarget, _fadeSpeed * dt);
				if (weight == _fadeTarget)
				{
					_fading = false;
					if (_fadeTarget == 0f) { Stop(); return; }
				}
			}
			time += dt * speed;
			WrapMode mode = wrapMode == WrapMode.Default ? _owner.wrapMode : wrapMode;
			if ((mode == WrapMode.Once || mode == WrapMode.Default) && (speed >= 0f ? time >= length : time <= 0f)) Stop();
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip _clip;
		[SerializeField] List<AnimationClip> _clips = new List<AnimationClip>();
		[SerializeField] List<string> _clipNames = new List<string>();
		[SerializeField] bool _playAutomatically = true;
		[SerializeField] WrapMode _wrapMode;
		List<AnimationState> _states;

		public AnimationClip clip { get { return _clip; } set { _clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); } }
		public bool playAutomatically { get { return _playAutomatically; } set { _playAutomatically = value; } }
		public WrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }

		List<AnimationState> States
		{
			get
			{
				if (_states == null)
				{
					_states = new List<AnimationState>();
					for (int i = 0; i < _clips.Count; i++) _states.Add(NewState(_clips[i], _clipNames[i]));
				}
				return _states;
			}
		}
		AnimationState NewState(AnimationClip c, string n)
		{
			return new AnimationState { _owner = this, clip = c, name = n, speed = 1f, weight = 1f, wrapMode = c != null ? c.wrapMode : WrapMode.Default };
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			States.Add(NewState(clip, newName));
			_clips.Add(clip);
			_clipNames.Add(newName);
		}
		public void RemoveClip(string clipName)
		{
			int i = _clipNames.IndexOf(clipName);
			if (i < 0) return;
			States.RemoveAt(i);
			_clips.RemoveAt(i);
			_clipNames.RemoveAt(i);
		}
		public int GetClipCount() { return States.Count; }

		public AnimationState this[string name]
		{
			get { foreach (AnimationState s in States) if (s.name == name) return s; return null; }
		}
		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		public bool isPlaying { get { foreach (AnimationState s in States) if (s.enabled) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return _clip != null && Play(_clip.name, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState target = this[animation];
			if (target == null) return false;
			foreach (AnimationState s in States)
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) s.Stop();
			target.enabled = true;
			target.weight = 1f;
			target._fading = false;
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState target = this[animation];
			if (target == null) return;
			foreach (AnimationState s in States)
				if (s != target && s.enabled && (mode == PlayMode.StopAll || s.layer == target.layer)) FadeTo(s, 0f, fadeLength);
			if (!target.enabled) { target.enabled = true; target.weight = 0f; }
			FadeTo(target, 1f, fadeLength);
		}

		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState target = this[animation];
			if (target == null) return;
			if (!target.enabled) { target.enabled = true; target.weight = 0f; }
			FadeTo(target, targetWeight, fadeLength);
		}

		static void FadeTo(AnimationState s, float weight, float fadeLength)
		{
			if (fadeLength <= 0f)
			{
				s.weight = weight;
				s._fading = false;
				if (weight == 0f) s.Stop();
				return;
			}
			s._fadeTarget = weight;
			s._fadeSpeed = Math.Abs(weight - s.weight) / fadeLength;
			s._fading = true;
		}

		public void Stop() { foreach (AnimationState s in States) s.Stop(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.Stop(); }
		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
		/// <summary>
		/// Empty in this stub, unlike Unity, where Sample applies the current state of the clips to
		/// the object.
		/// </summary>
		public void Sample() { }

		internal void Advance(float dt) { foreach (AnimationState s in States.ToArray()) if (s.enabled) s.Advance(dt); }

		internal override void OnEngineEnable(bool enabled)
		{
			if (enabled && _playAutomatically && _clip != null) Play();
		}
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve;
		public AnimationCurve() { m_Curve = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { m_Curve = keys; }
		public Keyframe[] keys { get { return (Keyframe[])m_Curve.Clone(); } set { m_Curve = value; } }
		public int length { get { return m_Curve.Length; } }
		public Keyframe this[int index] { get { return m_Curve[index]; } }
		/// <summary>
		/// Unlike Unity, which returns -1 and adds nothing when a key already sits at that time,
		/// this stub inserts the duplicate after it and returns its index.
		/// </summary>
		public int AddKey(float time, float value)
		{
			List<Keyframe> list = new List<Keyframe>(m_Curve);
			int i = list.FindIndex(k => k.time > time);
			if (i < 0) i = list.Count;
			list.Insert(i, new Keyframe(time, value));
			m_Curve = list.ToArray();
			return i;
		}
		// Hermite interpolation between keys, clamped outside them.
		public float Evaluate(float time)
		{
			if (m_Curve.Length == 0) return 0f;
			if (time <= m_Curve[0].time) return m_Curve[0].value;
			Keyframe last = m_Curve[m_Curve.Length - 1];
			if (time >= last.time) return last.value;
			for (int i = 0; i < m_Curve.Length - 1; i++)
			{
				Keyframe a = m_Curve[i], b = m_Curve[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
			}
			return last.value;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}
}
