// The studio's self-returning pooled object: a pooled effect or crate sends itself back to the pool it came from.
using UnityEngine;

public class AutoDisposablePooledObject : MonoBehaviour
{
	internal Pool Pool { get; set; }

	// Back to its pool; an object that comes from no pool is only deactivated.
	public void AutoDispose()
	{
		if (Pool != null)
		{
			Pool.DisposeInstance(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
