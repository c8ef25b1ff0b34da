using UnityEngine;

public class ValbezoGameInitializer : MonoBehaviour {
	public GameObject valbezoGamePrefab = null;

	/// <summary>
	/// A prefab is created only when no ValbezoGame exists, so reloading this scene adds no
	/// duplicate.
	/// </summary>
	void Awake() {
		if (!ValbezoGame.IsInitialized) {
			ValbezoDebug.Log("[ValbezoGameInitializer] ValbezoGame is not initialized yet, instanciate the prefab.");
			Instantiate(valbezoGamePrefab);
		} else {
			ValbezoDebug.Log("[ValbezoGameInitializer] ValbezoGame has already been instanciated. Do not re-instantiate the prefab.");
		}
	}
}
