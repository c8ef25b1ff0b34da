/*
 * Exposes a serialized stalactite object and switches it on or off on request.
 */
using UnityEngine;

public class StalactiteElement : MonoBehaviour 
{
	[SerializeField]
	private GameObject _stalactite = null;
	
	public GameObject GetStalactitl()
	{
		return _stalactite;
	}
	
	public void SetStalactitState(bool state)
	{
		_stalactite.SetActive(state);
	}
}
