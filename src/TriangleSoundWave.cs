/*
 * Holds the sphere whose material Triangle fades as its wave grows.
 */
using UnityEngine;

public class TriangleSoundWave : MonoBehaviour {

    [SerializeField] GameObject _sphere;
    
    public GameObject GetSphere()
    {
        return _sphere;
    }
}
