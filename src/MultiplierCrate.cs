/*
 * Sets the crate's material from the current multiplier passive level when it starts.
 */
using UnityEngine;

public class MultiplierCrate : MonoBehaviour 
{
	[SerializeField] private MeshRenderer _renderer = null;
	[SerializeField] private Material[] _multiplerMaterials = new Material[0];
	
	void Start()
	{
		// Level 1 maps to the first material. Level 0 gives −1 and is rejected after the length
		// check.
		int level = PowerUpManager.Instance.MultiplerPassiveLevel - 1;
		if(_renderer == null)
		{
			ValbezoDebug.LogError("[MultiplierCrate] renderer is null!");
			return;
		}
		if(_multiplerMaterials.Length <= level)
		{
			ValbezoDebug.LogError("[MultiplierCrate] not enough materials!");
			return;
		}
		if(level < 0)
		{
			ValbezoDebug.LogError("[MultiplierCrate] negative passive level! \"MultiplierLevel1\" has not been given");
			return;
		}
		
		_renderer.material = _multiplerMaterials[level];
	}
}
