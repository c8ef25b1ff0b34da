// Stand-in for the Unity engine: colliders as shapes, ray and sphere queries by geometry (no physics engine), LayerMask, Terrain.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public abstract class Collider : Component
	{
		[SerializeField] bool _enabled = true;
		public bool isTrigger;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		internal override bool IsEnabled { get { return _enabled; } }
		public abstract Bounds bounds { get; }
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			Vector3 n;
			if (!Intersect(ray, out d, out n) || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this };
			return true;
		}
		// Distance along the ray to the entry point; a ray starting inside does not hit.
		internal abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);
		internal abstract bool Overlaps(Vector3 center, float radius);
		internal bool Queryable(int layerMask)
		{
			return !_engineDestroyed && _enabled && gameObject.InScene && (layerMask & (1 << gameObject.layer)) != 0;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); } }
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c = WorldCenter, oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
			distance = 0f;
			normal = Vector3.zero;
			if (q <= 0f || disc < 0f) return false;
			distance = -b - (float)Math.Sqrt(disc);
			if (distance < 0f) return false;
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
		internal override bool Overlaps(Vector3 p, float radius)
		{
			float r = WorldRadius + radius;
			return (p - WorldCenter).sqrMagnitude <= r * r;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 e = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			// Slab test in the box's local space (scale included), then back to world distances.
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformVector(ray.direction);
			Vector3 e = size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			distance = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-12f)
				{
					if (o[i] < -e[i] || o[i] > e[i]) return false;
					continue;
				}
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f) return false;
			Vector3 localHit = o + d * tmin, n = Vector3.zero;
			n[axis] = localHit[axis] > 0f ? 1f : -1f;
			normal = transform.TransformDirection(n).normalized;
			distance = (transform.TransformPoint(localHit + center) - ray.origin).magnitude;
			return true;
		}
		internal override bool Overlaps(Vector3 p, float radius)
		{
			Vector3 local = transform.InverseTransformPoint(p) - center, e = size * 0.5f;
			Vector3 closest = new Vector3(Mathf.Clamp(local.x, -e.x, e.x), Mathf.Clamp(local.y, -e.y, e.y), Mathf.Clamp(local.z, -e.z, e.z));
			return (transform.TransformPoint(closest + center) - p).sqrMagnitude <= radius * radius;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (Component c in Engine.Components.ToArray())
			{
				Collider col = c as Collider;
				if (col != null && col.Queryable(layerMask)) yield return col;
			}
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, maxDistance) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
			}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, maxDistance)) hits.Add(h);
			}
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask)) if (c.Overlaps(position, radius)) found.Add(c);
			return found.ToArray();
		}
	}

	public struct LayerMask
	{
		/// <summary>
		/// Only Unity's built-in layer names 0 to 5 are known here. NameToLayer gives -1, and
		/// LayerToName gives an empty string, for layers 6 to 31, which Unity names from the
		/// project's layer settings.
		/// </summary>
		static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		int _mask;
		public int value { get { return _mask; } set { _mask = value; } }
		public static implicit operator int(LayerMask m) { return m._mask; }
		public static implicit operator LayerMask(int i) { LayerMask m; m._mask = i; return m; }
		public static int NameToLayer(string layerName) { int i = Array.IndexOf(_names, layerName); return layerName == "" ? -1 : i; }
		public static string LayerToName(int layer) { return layer >= 0 && layer < _names.Length ? _names[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}

	public sealed class TerrainData : Object
	{
		public Vector3 size;
	}

	// A flat terrain the host creates with Engine.CreateTerrain; SampleHeight is relative to the terrain's position.
	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData;
		public float height;
		public static Terrain activeTerrain { get; internal set; }
		/// <summary>
		/// The position is ignored and the fixed height field is returned, whereas Unity samples
		/// the terrain's heightmap under the given point.
		/// </summary>
		public float SampleHeight(Vector3 worldPosition) { return height; }
	}
}
