/*
 * When a mission is won, shows and animates one of two flags. The alternate flag is chosen only
 * when a build setting enables it, the language is Russian and that flag is assigned.
 */
using UnityEngine;
using Valbezo;

public class VictoryFlag : MonoBehaviour
{
	[SerializeField] private GameObject _russianFlag = null;
	[SerializeField] private GameObject _normalFlag = null;

	private bool _registeredOnExitScene = false;
	
	void OnDestroy()
	{
		if(_registeredOnExitScene)
			OnStartExitScene();
	}

	void Awake()
	{
		// Both subscriptions are removed together on scene exit, or in OnDestroy if scene exit
		// never ran.
		WaveManager.MissionHasFinishedEvent += MissionHasFinishedEvent;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
	}
	void OnStartExitScene()
	{
		WaveManager.MissionHasFinishedEvent -= MissionHasFinishedEvent;
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
	}
	
	/// <summary>
	/// A defeat does nothing. When the alternate-flag conditions fail, the normal flag is used if
	/// it is assigned.
	/// </summary>
	void MissionHasFinishedEvent (bool bVictory, WaveManager.MissionDescription missionDescription)
	{
		if(bVictory)
		{
			if(PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.russianmapavailable") == "true"
			   && ValbezoLocManager.GetCurrentLanguage() == ValbezoLocManager.AvailableLanguages.eRU
			   && _russianFlag != null)
			{
				_russianFlag.SetActive(true);
				_russianFlag.GetComponent<Animation>().Play();
			}
			else
			{
				if(_normalFlag != null)
				{
					_normalFlag.SetActive(true);
					_normalFlag.GetComponent<Animation>().Play();
				}
			}
		}
	}
}
