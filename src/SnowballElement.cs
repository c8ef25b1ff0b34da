/*
 * Toggles an optional linked snowball object and does nothing when none is assigned.
 */
using UnityEngine;

public class SnowballElement : MonoBehaviour 
{
	[SerializeField]
	private GameObject _snowball = null;
	
	public void SetSnowballState(bool state)
	{
		if(_snowball != null)
		{
			_snowball.SetActive(state);
		}
	}
}
