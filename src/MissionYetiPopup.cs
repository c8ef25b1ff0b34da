// The missions popup (main menu, results screen): the three current missions and the set's progress; as a view that can
// switch sets, it is where MissionsManager moves on to the next set once the three are achieved.
using System.Collections.Generic;
using UnityEngine;

public class MissionYetiPopup : AbstractValbezoPopup, IMissionViewWithSwitchingSetCapabilities
{
	/// <summary>
	/// Both arrays are indexed by MissionsManager.MissionIndex, so they need a slot for every index
	/// it returns.
	/// </summary>
	[SerializeField]
	private UILabel[] _missions = new UILabel[3];
	[SerializeField]
	private UISprite[] _missionsCheck = new UISprite[3];
	[SerializeField]
	private UIFilledSprite _filledSprite;

	public override void ShowPopup(params object[] args)
	{
		// The args are ignored: the popup only attaches itself as a MissionsManager view, undone
		// by DismissView in ExitPopup.
		MissionsManager.Instance.BranchView(this);
	}

	public void RefreshMissions(KeyValuePair<MissionsManager.EMissionIndex, MissionsManager.MissionInfoForMissionView>[] newMissionsInfo, float progress)
	{
		foreach (KeyValuePair<MissionsManager.EMissionIndex, MissionsManager.MissionInfoForMissionView> mission in newMissionsInfo)
		{
			int index = MissionsManager.MissionIndex(mission.Key);
			MissionsManager.MissionInfoForMissionView info = mission.Value;
			// Never below zero, so a mission already past its goal shows 0: Param 5 with
			// CurrentParam 7 gives 0, not -2.
			int remaining = Mathf.Max(info.Param - info.CurrentParam, 0);
			// Param and remaining are read as seconds for the time placeholders, so 125 gives
			// "2:05"; a placeholder absent from the localised text leaves the rest unchanged.
			_missions[index].text = ValbezoLocManager.GetLocalisation(MissionsManager.missionTypeInfos[(int)info.MissionType].locKey)
				.Replace("@Power@", info.PowerParamToString).Replace("@UnitType@", info.UnitParamToString)
				.Replace("@CollectibleType@", info.LootParamToString)
				.Replace("@Time@", (info.Param / 60) + ":" + (info.Param % 60).ToString("00"))
				.Replace("@Number@", info.Param.ToString()).Replace("@Remaining@", remaining.ToString())
				.Replace("@RemainingTime@", (remaining / 60) + ":" + (remaining % 60).ToString("00"));
			// Set both ways, so a check left over from the previous set is hidden again.
			_missionsCheck[index].enabled = info.Achieved;
		}
		_filledSprite.fillAmount = progress;
	}

	public void WinMission(MissionsManager.EMissionIndex eIndex, float progress)
	{
		ValbezoDebug.Log("[MissionYetiPopup] Mission " + eIndex + " achieved.");
		// Only the check mark and the bar change; the mission text keeps what the last refresh
		// wrote.
		_missionsCheck[MissionsManager.MissionIndex(eIndex)].enabled = true;
		_filledSprite.fillAmount = progress;
	}

	public void SwitchMissionSet(KeyValuePair<MissionsManager.EMissionIndex, MissionsManager.MissionInfoForMissionView>[] newMissionsInfo, float progress)
	{
		// The set number is shown one-based.
		ValbezoDebug.Log("[MissionYetiPopup] Mission set " + (MissionsManager.CurrentMissionSetIndex + 1) + ".");
		RefreshMissions(newMissionsInfo, progress);
	}

	public override void OnBackActionCalled()
	{
		ExitPopup();
	}

	public void ExitPopup()
	{
		MissionsManager.Instance.DismissView();
		OnFinish();
	}
}
