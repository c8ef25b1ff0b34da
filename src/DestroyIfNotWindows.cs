/*
 * Removes its own GameObject unconditionally as soon as Awake runs.
 */
using UnityEngine;


public class DestroyIfNotWindows : MonoBehaviour
{
	void Awake()
	{
		Destroy(gameObject);
	}
}
