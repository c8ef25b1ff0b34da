// Trigger volume (the SphereCollider or BoxCollider on its object): started, it reports the hittables inside it on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TriggersAreaDetection : MonoBehaviour
{
	private Action<TriggersAreaDetection> _callback;
	private int _startFrame;
	private List<Hittable> _rejected = new List<Hittable>();

	// The volume only counts while a detection runs.
	private void Awake()
	{
		GetComponent<Collider>().enabled = false;
	}

	// The overlaps are always recomputed from the shapes at Detect time, so a refresh is always forced.
	public void StartTrigger(Action<TriggersAreaDetection> callback, bool forceRefresh = false)
	{
		_callback = callback;
		_startFrame = Time.frameCount;
		GetComponent<Collider>().enabled = true;
	}

	// The hittables whose collider overlaps this volume, rejected ones left out.
	public List<Hittable> Detect()
	{
		return Overlapping(GetComponent<Collider>(), _rejected);
	}

	public void AddRejected(Hittable hittable)
	{
		_rejected.Add(hittable);
	}

	public void StopTrigger()
	{
		_callback = null;
		_rejected.Clear();
		GetComponent<Collider>().enabled = false;
	}

	// The callback waits for the frame after the start (the physics update).
	private void Update()
	{
		if (_callback != null && Time.frameCount > _startFrame)
		{
			Action<TriggersAreaDetection> callback = _callback;
			_callback = null;
			callback(this);
		}
	}

	internal static List<Hittable> Overlapping(Collider area, ICollection<Hittable> rejected)
	{
		Bounds bounds = area.bounds;
		bool sphere = area is SphereCollider;
		List<Hittable> result = new List<Hittable>();
		foreach (Collider other in Physics.OverlapSphere(bounds.center, sphere ? bounds.extents.x : bounds.extents.magnitude))
		{
			if (other == area || (!sphere && !bounds.Intersects(other.bounds)))
			{
				continue;
			}
			Hittable hittable = other.GetComponent<Hittable>();
			if (hittable != null && !rejected.Contains(hittable) && !result.Contains(hittable))
			{
				result.Add(hittable);
			}
		}
		return result;
	}
}
