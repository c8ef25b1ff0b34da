using System;
using System.Collections.Generic;
using UnityEngine;

public class WaveTemplate : ScriptableObject {
	public Character.ECharacterClass characterClass;
	public float timeBetween = 0.5f;
	public int totalNumberOfUnits = 10;
	public int numberOfCharInARank = 3;
}

[Serializable]
public class WaveConstructor {
	public WaveTemplate template;
	public Wave.ELootOverrideType OverrideLootMethod;
	public CratePattern OverridenLootPattern;
	public float OverridenLootChance;
	public Wave.ENextWaveCondition nextWaveCondition;
	public float waveTimer;
}

public class WavePattern : ScriptableObject {
	public List<WaveConstructor> waveList = new List<WaveConstructor>();
}

#if UNITY_EDITOR
[UnityEditor.CustomEditor(typeof(WavePattern), true)]
public class WavePatternEditor : UnityEditor.Editor {
	public override void OnInspectorGUI() {
		DrawDefaultInspector();

		UnityEditor.EditorStyles.label.wordWrap = true;
		Color previousContentColor = GUI.contentColor;
		GUI.contentColor = Color.yellow;
		List<WaveConstructor> waveList = ((WavePattern)target).waveList;
		for(int waveIndex = 0; waveIndex < waveList.Count - 1; ++waveIndex)
		{
			WaveConstructor waveConstructor = waveList[waveIndex];
			GUILayout.Space(25);
			GUILayout.Label(string.Format("If wave {0} can't be completed within {1} seconds, wave {2} will occur", waveIndex, waveConstructor.waveTimer, waveIndex + 1));
		}
		GUI.contentColor = previousContentColor;
	}
}
#endif
