using System;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Extensions;

namespace Valbezo
{
	/// <summary>
	/// Bigfoot implementation of the user center which declare the achievements and leaderboards id
	/// </summary>
	class UserGameCenterBFF : IUserGameCenterConfig, IUserGameCenteriOSConfig, IUserGameCenterGameCircleConfig, IUserGameCenterGooglePlayConfig
	{

		#region singleton
		/// <summary>
		/// Created lazily on first access; the constructor subscribes to achievement unlocks, so
		/// that subscription starts with the first Instance use.
		/// </summary>
		static UserGameCenterBFF _instance = null;
		public static UserGameCenterBFF Instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = new UserGameCenterBFF();
				}
				return _instance;
			}
		}
		#endregion

		/// <summary>
		/// Give the BFF achievements ids
		/// </summary>
		public string[] Achievements
		{ get { return Enum.GetNames(typeof(EAchievementsBFF)); } }

		/// <summary>
		/// what we send to the achievement apple API.
		/// An empty string for an index means it doesn't exist
		/// the index come from the EAchievementsBFF array order
		/// </summary>
		private readonly string[] _achievementsStringCorrespondance = new string[]
		{
			"Achievement_01", 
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
			"Achievement_12",
		};

		/// <summary>
		/// what we send to the leaderboards apple API.
		/// An empty string for an index means it doesn't exist
		/// the index come from the ELeaderboardsBFF array order
		/// </summary>
		private readonly string[] _leaderboardStringCorrespondance = new string[]
		{
			"Leaderboard_TotalScore_Rookie",
			"Leaderboard_TotalScore_Elite",
			"Leaderboard_SurvivalScore"
		};

		/// <summary>
		/// All three platforms share the same identifier arrays, so an entry must be valid on every
		/// platform.
		/// </summary>
		public string[] AchievementsiOSCorrespondance
		{ get { return _achievementsStringCorrespondance; } }

		public string[] LeaderboardsiOSCorrespondance
		{ get { return _leaderboardStringCorrespondance; } }

		public string[] AchievementsGameCircleCorrespondance
		{ get { return _achievementsStringCorrespondance; } }

		public string[] LeaderboardsGameCircleCorrespondance
		{ get { return _leaderboardStringCorrespondance; } }

		public string[] AchievementsGooglePlayCorrespondance
		{ get { return _achievementsStringCorrespondance; } }

		public string[] LeaderboardsGooglePlayCorrespondance
		{ get { return _leaderboardStringCorrespondance; } }

		/// <summary>
		/// Initialize the user game center bigfoot implementation
		/// at the moment it just hold the achievements and leaderboards ids
		/// </summary>
		/// <param name="completionCallback">what to do after uesr game center initialisation</param>
		public void Initialize(Action<EUserGameCenterResult> completionCallback)
		{
			// Passes this object as the achievement and leaderboard configuration; the callback is
			// optional and is only invoked when it is not null.
			UserGameCenter.Instance.Initialize( this, result =>
			{
				ValbezoDebug.Log( "UserGameCenterBFF: initialize completed with result=" + result );
				if(completionCallback != null)
				{
					completionCallback( result );
				}
			});
		}

		/// <summary>
		/// trigger or update the state of the achievement on the connected user game center
		/// </summary>
		/// <param name="achievementId">the id of the achievement</param>
		public void UnlockAchievements(EAchievementsBFF achievementId)
		{
			// The enum value is used as the index into the identifier arrays, so the enum order
			// must match the array order.
			UserGameCenter.Instance.UnlockAchievements( (int) achievementId );
		}

		/// <summary>
		/// return if the achievement with the id has already be trigerred or no
		/// </summary>
		/// <param name="achievementId">the id of the achievemen</param>
		public bool IsAchievementUnlocked(EAchievementsBFF achievementId)
		{
			return UserGameCenter.Instance.IsAchievementUnlocked( (int) achievementId );
		}

		// listen to achievement unlocks
		public UserGameCenterBFF()
		{
			// Static event: the handler keeps this instance reachable, so the finalizer that
			// unsubscribes does not run while the subscription exists.
			UserGameCenter.onAchievementUnlocked += OnAchievementUnlocked;
		}

		// Unsubscribe to achievement unlock events
		~UserGameCenterBFF()
		{
			UserGameCenter.onAchievementUnlocked -= OnAchievementUnlocked;
		}

		/// <summary>
		/// Callback of the event for the user_game_center announcing the unlock of an achievement
		/// </summary>
		/// <param name="achievementId">the id of the achievement</param>
		private void OnAchievementUnlocked(int achievementId)
		{
			var stats = new Dictionary<string, string>();
			// In game, the mission is the 1-based position of the current level in the map list;
			// an unknown level gives -1 + 1 = "0". Outside the game it is "Menu".
			string playingMission = ValbezoGame.IsInGame()
				? (Array.FindIndex(StaticGameData.mapInfos, mapInfo => mapInfo.mapName.Equals(LoadingSceneManager.CurrentLevelName)) + 1).ToString()
				: "Menu" ;
			stats.Add("PlayingMission", playingMission);
			stats.Add("CurrentMission", ScoreManager.CurrentMissionNumber().ToString());
			stats.Add("XPLevel", ScoreManager.GetCurrentLevel().ToString());
			// Event names are 1-based: achievement id 0 is logged as "achievement1Complete".
			Analytics.instance.LogEvent("achievement" + (achievementId + 1) + "Complete", stats);
		}
	}
}
