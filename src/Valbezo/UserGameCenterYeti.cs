using UnityEngine;
using System.Collections.Generic;
using Valbezo;
using System;

namespace Valbezo
{
	class UserGameCenterYeti : IUserGameCenterConfig , IUserGameCenteriOSConfig , IUserGameCenterGameCircleConfig , IUserGameCenterGooglePlayConfig
	{
		#region Member data

		/// <summary>
		/// The public list of the achievement present in this game
		/// </summary>
		public string[] Achievements
		{
			// Names come back in ascending enum value order, so position i here pairs with
			// position i in the store identifier arrays.
			get{ return Enum.GetNames(typeof(EAchievementsYeti)); }
		}
		
		/// <summary>
		/// The public list of the achievements, for the iOS platform
		/// 
		/// There is a corresondance between the list here and the list of Achievements member
		/// </summary>
		public string[] AchievementsiOSCorrespondance
		{
			get { return _achievementsStringCorrespondance; }
		}
		
		/// <summary>
		/// The public list of the leaderboards present in this game, for the iOS platform
		/// </summary>
		public string[] LeaderboardsiOSCorrespondance
		{
			get { return _leaderboardStringCorrespondance; }
		}
		
		/// <summary>
		/// The public list of the achievments, for the GameCircle platform
		/// </summary>
		public string[] AchievementsGameCircleCorrespondance
		{
			get {return _achievementsStringCorrespondance;	}
		}
		
		/// <summary>
		/// The public list of the leaderboards, for the GameCircle platform
		/// </summary>
		public string[] LeaderboardsGameCircleCorrespondance
		{
			get { return _leaderboardStringCorrespondance; }
		}
		
		// GOOGLE PLAY
		public string[] AchievementsGooglePlayCorrespondance
		{
			get { return _achievementsStringCorrespondance;	}
		}
		
		public string[] LeaderboardsGooglePlayCorrespondance
		{
			get { return _leaderboardStringCorrespondance; }
		}
		
		
		/// <summary>
		/// Shared by iOS, GameCircle and Google Play, so one edit changes all three. Keep the
		/// entries in the same order and count as EAchievementsYeti.
		/// </summary>
		private readonly string[] _achievementsStringCorrespondance = {"Achievement_01",
			"Achievement_02",
			"Achievement_03",
			"Achievement_04",
			"Achievement_05",
			"Achievement_06",
			"Achievement_07",
			"Achievement_08",
			"Achievement_09",
			"Achievement_10",
			"Achievement_11",
			"Achievement_12",};
		
		private readonly string[] _leaderboardStringCorrespondance = {"Leaderboard_SurvivalScore"};
		
		#endregion
		#region Singleton Methods
		
		private static UserGameCenterYeti _instance = null;
		public static UserGameCenterYeti Instance
		{
			get	{	if(_instance == null)_instance = new UserGameCenterYeti();	return _instance;			}
		}
		
		public UserGameCenterYeti()
		{
			// Every constructed instance subscribes to the static event, so each extra instance
			// logs the analytics event once more per unlock.
			UserGameCenter.onAchievementUnlocked += OnAchievementUnlocked;
		}
		
		~UserGameCenterYeti()
		{
			UserGameCenter.onAchievementUnlocked -= OnAchievementUnlocked;
		}
		
		#endregion
		
		#region Public functions
		
		public void Initialize(Action<EUserGameCenterResult> completionCallback)
		{
			UserGameCenter.Instance.Initialize(this, (EUserGameCenterResult result) => { 
				ValbezoDebug.Log("UserGameCenterYeti: initialize completed with result="+result);
				
				// A null callback is allowed; the result is then only logged.
				if(completionCallback != null)
				{
					completionCallback(result);
				}
				});
		}
		
		public void UnlockAchievements(EAchievementsYeti achievementId)
		{
			// The enum value is used as the index into the correspondence arrays, so the enum
			// values must run 0, 1, 2 in declaration order.
			UserGameCenter.Instance.UnlockAchievements((int)achievementId);
		}
		
		public bool IsAchievementUnlocked(EAchievementsYeti achievementId)
		{
			return UserGameCenter.Instance.IsAchievementUnlocked((int)achievementId);
		}
		
		#endregion Public functions
		
		#region Events
		
		private void OnAchievementUnlocked(int achievementId)
		{
			Dictionary<string, string> achievementProperties = new Dictionary<string, string>();
			achievementProperties.Add("PlayerLevel", ScoreManager.GetCurrentLevel().ToString());
			// Mission set index 0 is reported as "1".
			achievementProperties.Add("CurrentMissionSet", (MissionsManager.CurrentMissionSetIndex + 1).ToString());
			// The event number is one-based: achievement 0 logs "statsAchievement1Complete".
			ValbezoDebug.LogWarning("statsAchievement" + (achievementId + 1).ToString() + "Complete");
			Analytics.instance.LogEvent("statsAchievement" + (achievementId + 1).ToString() + "Complete", achievementProperties);
		}
		
		#endregion Events
	}
}
