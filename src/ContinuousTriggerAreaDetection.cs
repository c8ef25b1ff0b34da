// Trigger volume checked every frame while a detection runs: each hittable is reported when it enters the volume.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ContinuousTriggerAreaDetection : MonoBehaviour
{
	private static readonly Hittable[] NoneRejected = new Hittable[0];

	private Action<Hittable> _callback;
	private List<Hittable> _inside = new List<Hittable>();

	// The volume only counts while a detection runs.
	private void Awake()
	{
		GetComponent<Collider>().enabled = false;
	}

	public void StartDetection(Action<Hittable> callback)
	{
		_callback = callback;
		_inside.Clear();
		GetComponent<Collider>().enabled = true;
	}

	public void StopDetection()
	{
		_callback = null;
		_inside.Clear();
		GetComponent<Collider>().enabled = false;
	}

	// A hittable that leaves and comes back in is reported again.
	private void Update()
	{
		if (_callback == null)
		{
			return;
		}

		List<Hittable> current = TriggersAreaDetection.Overlapping(GetComponent<Collider>(), NoneRejected);
		List<Hittable> entered = current.FindAll(h => !_inside.Contains(h));
		_inside = current;
		foreach (Hittable hittable in entered)
		{
			if (_callback == null)
			{
				break;
			}
			_callback(hittable);
		}
	}
}
