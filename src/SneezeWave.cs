/*
 * Exposes the serialized sphere object whose material Sneeze fades as the wave grows.
 */
using UnityEngine;

public class SneezeWave : MonoBehaviour {
	
	[SerializeField]
    private GameObject _sphere;
	
	public GameObject GetSphere()
	{
		return _sphere;
	}
}
