// The start-up scene's loader: told when the game's initialisation is done.
using UnityEngine;

public class Loader : MonoBehaviour
{
	public bool IsDone;

	public void ValbezoGameInitIsDone()
	{
		IsDone = true;
		ValbezoDebug.Log("[Loader] ValbezoGame init is done");
	}
}
