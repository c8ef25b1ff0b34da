/*
 * Fills one profile statistics row. Init sets the name label's localization key, then compares
 * that key against fixed keys to choose where the value text comes from: the score manager, a
 * stored user preference, or a count of owned shop upgrades.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using System.Linq;

public class StatistiqueItem : MonoBehaviour 
{
	[SerializeField] private UILabel labelName;
	[SerializeField] private UILabel labelStat;

	#region public functions
	/// <summary>
	/// A key that matches none of the branches still sets the name label but leaves the stat
	/// label's text unchanged; ProfilMenu_Stats5, for example, has no branch.
	/// </summary>
	public void Init(string keyLoc)
	{
		labelName.GetComponent<UILabelValbezo>().KeyLoc = keyLoc;

		if(keyLoc == "ProfilMenu_Stats1")
		{
			labelStat.GetComponent<UILabelValbezo>().text = ScoreManager.HighScore(WaveManager.EMission.E_MISSION_EASY).ToString();
		}
		else if(keyLoc == "ProfilMenu_Stats2")
		{
			float time = 0;
			UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "BestTime", out time);
			// Minutes and seconds come from the stored seconds; for example, 125.7 gives
			// Floor(2.095) = 2 and Floor(125.7) % 60 = 5, shown as 2'05.
			labelStat.GetComponent<UILabelValbezo>().text = string.Format( "{0:0}'{1:00}", Mathf.Floor( time / 60 ), Mathf.Floor(time) % 60 );
		}
		else if(keyLoc == "ProfilMenu_Stats3")
		{
			int nbGamesPlayed = 0;
			UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "NumberGamedPlayed", out nbGamesPlayed);
			labelStat.GetComponent<UILabelValbezo>().text = nbGamesPlayed.ToString();
		}
		else if(keyLoc == "ProfilMenu_Stats4")
		{
			labelStat.GetComponent<UILabelValbezo>().text = ScoreManager.TotalEnemiesKilled.ToString();
		}
		else if(keyLoc == "ProfilMenu_Stats6")
		{
			int nbClimbers = -1;				
			UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "NumberClimbersKilledMax", out nbClimbers);
			labelStat.GetComponent<UILabelValbezo>().text = nbClimbers.ToString();
		}
		else if(keyLoc == "ProfilMenu_Stats7")
		{
			int nbMissionsAchieved = 0;
			UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "MissionsAchieved", out nbMissionsAchieved);
			labelStat.GetComponent<UILabelValbezo>().text = nbMissionsAchieved.ToString();
		}
		else if(keyLoc == "ProfilMenu_Stats8")
		{
			int nbCollections = 0;
			
			// When the lookup reports failure, the count is forced back to 0 instead of keeping
			// whatever the out parameter received.
			if(!UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "CollectionsFinish", out nbCollections))
			{
				nbCollections = 0;
			}
				
			labelStat.GetComponent<UILabelValbezo>().text = nbCollections.ToString();
		}
		else if(keyLoc == "ProfilMenu_Stats9")
		{
			// The counter starts at -8 and gains one per owned entry tagged Upgrade, so 10 owned
			// entries display as "2 / 40".
			int nbUpgradesOwned = -8;
			var entries = Shop.Instance.GetShopEntriesWithTag("Upgrade").ToList();
			for (int i =0; i < entries.Count; ++i)
			{
				if(Shop.Instance.GetGameItem(entries[i].Name).IsOwned)
				{
					nbUpgradesOwned++;
				}
			}
			
			labelStat.GetComponent<UILabelValbezo>().text = nbUpgradesOwned.ToString() + " / 40";
		}
	}
	#endregion
}
