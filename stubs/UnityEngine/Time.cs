// Stand-in for the Unity engine: Time (advanced by Engine.Step) and Random (Unity's bounds, seeded per Engine.Reset).
using System;

namespace UnityEngine
{
	public static class Time
	{
		static float _deltaTime;
		public static float time { get; private set; }
		public static float deltaTime { get { return Engine.InFixedUpdate ? fixedDeltaTime : _deltaTime; } }
		/// <summary>
		/// This stub returns the raw scaled frame delta, while Unity's smoothDeltaTime is a
		/// smoothed average of recent deltas.
		/// </summary>
		public static float smoothDeltaTime { get { return _deltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// This stub sums only the deltas passed to Advance, while Unity reads real elapsed time
		/// since startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		/// <summary>
		/// This value always equals time in this stub, while Unity counts it from the last scene
		/// load.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static float fixedDeltaTime { get; set; }
		public static float fixedTime { get; internal set; }
		public static float timeScale { get; set; }
		public static int frameCount { get; private set; }

		static Time() { ResetClock(); }

		internal static void ResetClock()
		{
			time = _deltaTime = unscaledDeltaTime = unscaledTime = fixedTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			_deltaTime = dt * timeScale;
			time += _deltaTime;
		}
	}

	public static class Random
	{
		static uint _x, _y, _z, _w;
		static int _seed;

		static Random() { InitState(12345); }

		public static void InitState(int seed)
		{
			_seed = seed;
			_x = (uint)seed;
			_y = _x * 1812433253u + 1u;
			_z = _y * 1812433253u + 1u;
			_w = _z * 1812433253u + 1u;
		}
		public static int seed { get { return _seed; } set { InitState(value); } }

		static uint Next()
		{
			uint t = _x ^ (_x << 11);
			_x = _y; _y = _z; _z = _w;
			return _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
		}

		// In [0, 1], both ends included.
		public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		// min included, max excluded (max < min counts down; equal bounds give min).
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (max > min) return min + (int)(Next() % (uint)(max - min));
			return min - (int)(Next() % (uint)(min - max));
		}
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do v = insideUnitSphere; while (v.sqrMagnitude < 1E-06f);
				return v.normalized;
			}
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
