/*
 * Registers the loading screen with the in-game scene through a static accessor and exposes it as
 * Instance, which is null until Init has run. Awake builds the accessor once, and OnDestroy
 * dismisses and clears it so a later instance can register again. DisplayLoadingScreen shows the
 * panel with one random background, and DisableLoadingScreen hides it.
 */
using UnityEngine;

public class LoadingScreenYeti : MonoBehaviour {

	[SerializeField]
	private UIPanel[] _screens = new UIPanel[5];
	private static InGameScene.InGameSceneAccessor _accessor = null;
	
	#region Singleton
	public static LoadingScreenYeti Instance
	{
		get {  return _accessor != null ? _accessor.InGameSceneInstance.LoadingScreenYetiInstance : null; }
	}
	#endregion
	
	void OnDestroy()
	{
		_accessor.DismissAccessor();
		_accessor = null;
	}
	
	void Awake()
	{
		Init();
	}
	
	public void Init()
	{
		if(_accessor == null)
		{
			BuildInstance();
		}
	}
	
	void BuildInstance()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.LoadingScreenYetiInstance = this;
	}
	
	public void DisplayLoadingScreen()
	{
		NavigationManager.SetActiveState(GetComponent<UIPanel>().transform, true);
		
		// Dispay Random background
		int index = Random.Range(0, _screens.Length);
		for(int i = 0; i < _screens.Length; ++i)
		{
			if( i != index )
			{
				NavigationManager.SetActiveState(_screens[i].transform, false);
			}
			else
			{
				NavigationManager.SetActiveState(_screens[i].transform, true);
			}
		}
	}
	
	public void DisableLoadingScreen()
	{
		NavigationManager.SetActiveState(GetComponent<UIPanel>().transform, false);
	}
}
