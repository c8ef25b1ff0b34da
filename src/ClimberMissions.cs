/*
 * Declares the contracts a missions display implements: refresh every shown mission from an array
 * of index/info pairs plus an overall progress value, and mark one mission as won. The derived
 * interface adds swapping in a whole new mission set with the same arguments.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IMissionsView
{
	void RefreshMissions(KeyValuePair<MissionsManager.EMissionIndex, MissionsManager.MissionInfoForMissionView>[] newMissionsInfo, float progress);
	
	void WinMission(MissionsManager.EMissionIndex eIndex, float progress);
}

public interface IMissionViewWithSwitchingSetCapabilities : IMissionsView
{
	void SwitchMissionSet(KeyValuePair<MissionsManager.EMissionIndex, MissionsManager.MissionInfoForMissionView>[] newMissionsInfo, float progress);
}
