/*
 * Handles debug console commands: each public handler takes params object[] and, where it needs an
 * argument, reads args[0] as a string, so calling it with no argument throws
 * IndexOutOfRangeException. The handlers force a level index or language, save, load or delete
 * user settings, write and read test values, open test popups, change the resolution, disable UI
 * panels and run cloud save and load. ShowGraphicInfo flips a flag that OnGUI reads each frame to
 * draw device and quality details, and TestPerf keeps found objects in fields between calls.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using Valbezo;
using Valbezo.Game;

public class DebugConsoleUtils : MonoBehaviour {
	/// <summary>
	/// Held as MonoBehaviour; AskForPopup fetches the AbstractValbezoPopup component from each.
	/// </summary>
	public MonoBehaviour	Popup1;
	public MonoBehaviour	Popup2;
	public MonoBehaviour	PopupParent;
	public MonoBehaviour	PopupMoney;
	private bool			_bShowGraphInfo = false;
	public GameObject		PrefabYetiForTestPerf = null;
	/// <summary>
	/// Cached on first use because FindObjectOfType does not return inactive objects, so once
	/// hidden the yeti could not be found again.
	/// </summary>
	YetiAnimator	yeti;
	/// <summary>
	/// The mountain object hidden last, kept so a later call can show it again.
	/// </summary>
	private GameObject		_Montain;

	public void ForceDebugLevel(params object[] args) {
		if (args[0].ToString() == "Easy") {
			MenuYeti.ForcedDebugLevelIndex = 0;
		} else if (args[0].ToString() == "Normal01") {
			MenuYeti.ForcedDebugLevelIndex = 1;
		} else if (args[0].ToString() == "Normal02") {
			MenuYeti.ForcedDebugLevelIndex = 2;
		}

		// A numeric argument overrides the named ones, so "4" forces index 4; an unknown name that
		// is not a number leaves the index unchanged.
		int commandLevelIndex;
		if (int.TryParse(args[0].ToString(), out commandLevelIndex)) {
			MenuYeti.ForcedDebugLevelIndex = commandLevelIndex;
		}
	}
	public void UnForceDebugLevel(params object[] args) {
		MenuYeti.ForcedDebugLevelIndex = -1;
	}
	
	public void SwitchLang(params object[] args) {
		string newLang = args[0].ToString();

		// Codes other than these seven leave the current language as it is.
		if (newLang == "eng") {
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.eEN, true);
		} else if (newLang == "fre") {
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.eFR, true);
		} else if (newLang == "ita") {
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.eIT, true);
		} else if (newLang == "ger") {
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.eDE, true);
		} else if (newLang == "spa") {
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.eES, true);
		} else if (newLang == "bre") {
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.eBR, true);
		} else if (newLang == "rus") {
			ValbezoLocManager.ForceCurrentLanguage(ValbezoLocManager.AvailableLanguages.eRU, true);
		}
	}

	public void SaveGame(params object[] args) {
		UserSettings.Instance.Synchronize();
	}
	public void LoadGame(params object[] args) {
		UserSettings.Instance.Restore();
	}
	public void DeleteSaveFile(params object[] args) {
		UserSettingsSerialization.CleanSave();
	}

	public void SetRandomValues(params object[] args) {
		// Stores a vector with x 10 and y and z drawn from 15 to 45, then reads it back and logs
		// it to show the round trip through the settings.
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "Vect", new Vector3(10.0f, UnityEngine.Random.Range(15.0f, 45.0f), UnityEngine.Random.Range(15.0f, 45.0f)));
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "booltest", true);
		Vector3 vec;
		UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "Vect", out vec);
		ValbezoDebug.Log("vec " + vec);
	}
	public void DisplayValues(params object[] args) {
		Vector3 vec;
		UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "Vect", out vec);
		ValbezoDebug.Log("vec " + vec);
		bool btest;
		UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "booltest", out btest);
		ValbezoDebug.Log("booltest " + btest);
	}

	public void AskForPopup(params object[] args) {
		string popupType = args[0].ToString();
		// The popups open under the AnchorCenter found beneath the main UI camera; Popup2 receives
		// one string argument, PopupMoney a null argument array and true.
		if (popupType == "Popup1" && Popup1) {
			NotificationsManager.AskForPopup(Popup1.GetComponent<AbstractValbezoPopup>(), UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform);
		}
		else if (popupType == "Popup2") {
			object[] param = { "testarguments" };
			NotificationsManager.AskForPopup(Popup2.GetComponent<AbstractValbezoPopup>(), UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, param);
		}
		else if (popupType == "PopupMoney") {
			NotificationsManager.AskForPopup(PopupMoney.GetComponent<AbstractValbezoPopup>(), UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, null, true);
		}
	}

	public void SetResolution(params object[] args) {
		string res = args[0].ToString();
		// Accepts forms such as "1280x720", which gives width 1280 and height 720 in full screen.
		var regex = new Regex(@"^(?<x>[0-9]*)x(?<y>[0-9]*)$");
		var regexResultResolution = regex.Match(res);
		int width = 0, height = 0;
		bool success = true;
		// The steps are joined with && so a parse runs only after the match succeeded; since
		// [0-9]* may match nothing, "x720" matches but fails to parse and is logged as an error.
		success =	success &&
					regexResultResolution.Success &&
					regexResultResolution.Groups["x"].Success &&
					regexResultResolution.Groups["y"].Success;
		success =	success &&
					int.TryParse(regexResultResolution.Groups["x"].Value, out width);
		success =	success &&
					int.TryParse(regexResultResolution.Groups["y"].Value, out height);
		if (success) {
			Screen.SetResolution(width, height, true);
		}
		else {
			ValbezoDebug.LogError("Could not parse resolution from argument: " + res);
		}
	}

	public void RemoveUIPanel(params object[] args) {
		string panelName = args[0].ToString();
		UnityEngine.Object[] panels = FindObjectsOfType(typeof(UIPanel));
		// Every panel with exactly that name is disabled, not destroyed; an unmatched name changes
		// nothing.
		foreach(UIPanel panel in panels) {
			if(panel.name == panelName) {
				panel.enabled = false;
			}
		}
	}

	public void ToggleBorderIcons() {}

	private void ConflictManager(SaveDataReadOnlyWrapper arg1, SaveDataReadOnlyWrapper arg2, AConflictIdentity conflictId) {
		// Resolves with the first wrapper it is given and passes itself as the conflict handler,
		// so any further conflict is met the same way.
		UserSettings.Instance.ResolveCloudConflict(arg1, conflictId, (status) => {
			ValbezoDebug.Log("[DebugConsoleUtils][ResolveCloudConflict] Finished with status: " + status);
		}, ConflictManager);
	}
	public void Cloud(params object[] args) {
		string cmd = args[0].ToString();
		if (cmd == "SaveOnCloud") {

			ValbezoDebug.Log("[DebugConsoleUtils] TestClouds/SaveOnCloud");

			UserSettings.Instance.SaveOnCloud((status) => {
				ValbezoDebug.Log("[DebugConsoleUtils][SaveOnCloud] Finished with status: " + status);
			}, ConflictManager);

		} else if (cmd == "LoadFromCloud") {

			int level;
			// The level is logged before the load and again in the callback, so the two lines show
			// whether the cloud data changed it.
			UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerLevelIndex", out level);
			ValbezoDebug.Log("[DebugConsoleUtils] TestClouds/LoadFromCloud. Current lvl:" + level);

			UserSettings.Instance.LoadFromCloud((status) => {
				ValbezoDebug.Log("[DebugConsoleUtils][LoadFromCloud] Finished with status: " + status);
				UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerLevelIndex", out level);
				ValbezoDebug.Log("[DebugConsoleUtils] Current lvl:" + level);
			}, ConflictManager);
		}
	}


	public void ShowGraphicInfo(){
		_bShowGraphInfo = !_bShowGraphInfo;
	}

	void OnGUI(){
		if(_bShowGraphInfo){
			var shaderLevel = UnityEngine.SystemInfo.graphicsShaderLevel;
			var nFillRate = UnityEngine.SystemInfo.graphicsPixelFillrate;
			var nVRAM =   UnityEngine.SystemInfo.graphicsMemorySize;
			var nCpuCount = UnityEngine.SystemInfo.processorCount;

			GUI.color = Color.red;
			GUI.backgroundColor = Color.black;
			GUI.contentColor = Color.red;
			// A dark box spans the screen width from y 40 to 135 behind the labels.
			GUI.Box(new Rect(0, 40, Screen.width, 95), string.Empty);

			GUIStyle TextStyle = new GUIStyle ();
			TextStyle.normal.textColor = Color.red;
			TextStyle.fontSize = 15;
			TextStyle.alignment = TextAnchor.MiddleRight;
			TextStyle.fontStyle = FontStyle.Bold;

		    // Labels are 80 pixels wide at x = width - 90 and right-aligned, stepping down 15
		    // pixels per line from y 10 to 85.
		    Rect labelRect = new Rect(Screen.width - 90, 10,  80, 80);
		    GUI.Label(labelRect,"Model : " + SystemInfo.deviceModel + " GraphProc : " + SystemInfo.graphicsDeviceName, TextStyle );

			labelRect = new Rect(Screen.width - 90, 25,  80, 80);
		    GUI.Label(labelRect,"Current GraphConfig : " + Valbezo.QualityConfigSystem.Instance.CurrentConfig, TextStyle);
			labelRect = new Rect(Screen.width - 90, 40,  80, 80);
		    GUI.Label(labelRect, "Config Auto : " + Valbezo.QualityConfigSystem.Instance.CurrentConfig, TextStyle );

			labelRect = new Rect(Screen.width - 90, 55,  80, 80);
		    GUI.Label(labelRect,"shaderlevel: " + shaderLevel + " fillrate " + nFillRate + " vram " + nVRAM + " cpus " + nCpuCount , TextStyle);

			labelRect = new Rect(Screen.width - 90, 70,  80, 80);
		    GUI.Label(labelRect,"ScreenRes: " + Screen.width + " X " + Screen.height , TextStyle);

			labelRect = new Rect(Screen.width - 90, 85,  80, 80);
		    GUI.Label(labelRect,"QualityTexture : " + QualitySettings.masterTextureLimit , TextStyle);
			}
		}
	private void TestPerf(params object[] args){
		string cmd = args[0].ToString();
		
		// "addMeshForTest" adds one instance of the assigned prefab per call.
		if(cmd == "addMeshForTest") {
			Instantiate(PrefabYetiForTestPerf);
		}
		else if (cmd == "ChangeYetiState"){
			// recherche du yeti
			if(yeti == null){
				yeti = (YetiAnimator) FindObjectOfType(typeof(YetiAnimator));
			}
			yeti.gameObject.SetActive(!yeti.gameObject.activeSelf);
		}
		else if (cmd == "ChangeMontainstate")
		{
			// The first call hides the first renderer whose name contains "Mountain" and returns.
			// When none is active, the object stored last time, if any, is shown again.
			UnityEngine.Object[] meshRenderers = FindObjectsOfType(typeof(MeshRenderer));
			// This relies on FindObjectsOfType skipping inactive objects: once the mountain is
			// hidden the search misses it and falls through to the branch that shows it again.
			foreach(MeshRenderer meshRenderer in meshRenderers) {
				if(meshRenderer.name.Contains("Mountain")) {
					_Montain = meshRenderer.gameObject;
					meshRenderer.gameObject.SetActive(false);
					return;
				}
			}
			if(_Montain != null) {
				_Montain.SetActive(true);
			}
		}
	}
}
