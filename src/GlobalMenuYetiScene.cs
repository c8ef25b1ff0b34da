using UnityEngine;
using Valbezo;

/// <summary>
/// Initialize the in-game and loading screens of the scene.
/// </summary>
public class GlobalMenuYetiScene : MonoBehaviour 
{
	[SerializeField]
	private InGameYetiScreen _inGameYetiScreen;
	
	[SerializeField]
	private LoadingScreenYeti _loadingYetiScreen;
	

	 #region Init
	private void Start()
	{
		// Both screens are initialised once when the scene starts.
		_inGameYetiScreen.Init();
		_loadingYetiScreen.Init();
	}	
	 #endregion
}
