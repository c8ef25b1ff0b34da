// Stand-in for the game-centre SDK: initialises, keeps achievements and scores in memory; sign-in is reached only when the host says so.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo
{
	public class UserGameCenter
	{
		private const string LocalUserName = "Player";

		private static UserGameCenter _instance;

		public static event Action<int> onAchievementUnlocked;

		private IUserGameCenterConfig _config;
		private readonly HashSet<int> _unlocked = new HashSet<int>();
		private readonly Dictionary<int, int> _bestScores = new Dictionary<int, int>();
		private readonly Dictionary<int, RankingRow> _lastPage = new Dictionary<int, RankingRow>();

		// What HasFeature and HasExternalSystemUI answer true for: filled by Initialize from the platform's service
		// (Google Play on Android, Game Center on iOS: achievements and leaderboards with their own screens; none
		// elsewhere, where the game shows its own lists). The host may change them.
		public readonly HashSet<EUserGameCenterSytemUI> Features = new HashSet<EUserGameCenterSytemUI>();
		public readonly HashSet<EUserGameCenterSytemUI> ExternalSystemUIs = new HashSet<EUserGameCenterSytemUI>();
		// Host only: whether a sign-in succeeds (default: the service is not reached).
		public bool SignInSucceeds;
		private bool _signedIn;

		public static UserGameCenter Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new UserGameCenter();
				}
				return _instance;
			}
		}

		public void Initialize(IUserGameCenterConfig config, Action<EUserGameCenterResult> completionCallback)
		{
			_config = config;
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				foreach (EUserGameCenterSytemUI ui in new[] { EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_ACHIEVEMENTS, EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_LEADERBOARDS })
				{
					Features.Add(ui);
					ExternalSystemUIs.Add(ui);
				}
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					ExternalSystemUIs.Add(EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_SWITCHOVER);
				}
			}
			Debug.Log("[UserGameCenter] Initialized with " + config.Achievements.Length + " achievements");
			if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.E_USER_GAME_CENTER_RESULT_OK);
			}
		}

		public bool IsInitialized()
		{
			return _config != null;
		}

		public void SignIn(Action<EUserGameCenterResult> completionCallback)
		{
			_signedIn = SignInSucceeds;
			Debug.Log(_signedIn ? "[UserGameCenter] Signed in" : "[UserGameCenter] Sign-in service not reachable");
			if (completionCallback != null)
			{
				completionCallback(_signedIn ? EUserGameCenterResult.E_USER_GAME_CENTER_RESULT_OK : EUserGameCenterResult.E_USER_GAME_CENTER_RESULT_FAILED);
			}
		}

		public bool IsSignedIn()
		{
			return _signedIn;
		}

		public bool HasFeature(EUserGameCenterSytemUI feature)
		{
			return Features.Contains(feature);
		}

		public bool HasExternalSystemUI(EUserGameCenterSytemUI ui)
		{
			return ExternalSystemUIs.Contains(ui);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("[UserGameCenter] ShowAchievementsUI");
		}

		public void ShowLeaderboardsUI()
		{
			Debug.Log("[UserGameCenter] ShowLeaderboardsUI");
		}

		public void ShowAllLeaderboardsUI()
		{
			Debug.Log("[UserGameCenter] ShowAllLeaderboardsUI");
		}

		public void ShowGameCenterUI()
		{
			Debug.Log("[UserGameCenter] ShowGameCenterUI");
		}

		// The unlock event is raised once, when the achievement is first unlocked.
		public void UnlockAchievements(int achievementId)
		{
			if (!_unlocked.Add(achievementId))
			{
				return;
			}
			Debug.Log("[UserGameCenter] Achievement unlocked: " + achievementId);
			if (onAchievementUnlocked != null)
			{
				onAchievementUnlocked(achievementId);
			}
		}

		public bool IsAchievementUnlocked(int achievementId)
		{
			return _unlocked.Contains(achievementId);
		}

		// Keeps the local player's best score on that leaderboard.
		public void SubmitRanking(uint leaderboard, int score, Action<EUserGameCenterResult> completionCallback)
		{
			int best;
			if (!_bestScores.TryGetValue((int)leaderboard, out best) || score > best)
			{
				_bestScores[(int)leaderboard] = score;
			}
			Debug.Log("[UserGameCenter] SubmitRanking " + leaderboard + ": " + score);
			if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.E_USER_GAME_CENTER_RESULT_OK);
			}
		}

		// Rows of ranks (page-1)*size+1 .. page*size, read back with GetRankingAt(rank); the only player is the local
		// one, so page 1 holds at most one row. A page with no row fails, which tells the caller there is no more.
		public void ReadRankingPage(int leaderboard, ERankingPopulationFilter filter, int size, int page, Action<EUserGameCenterResult> completionCallback)
		{
			_lastPage.Clear();
			int best;
			if (IsInitialized() && page == 1 && _bestScores.TryGetValue(leaderboard, out best))
			{
				_lastPage[1] = new RankingRow { username = LocalUserName, rank = 1, rating = best.ToString() };
			}
			if (completionCallback != null)
			{
				completionCallback(_lastPage.Count > 0 ? EUserGameCenterResult.E_USER_GAME_CENTER_RESULT_OK : EUserGameCenterResult.E_USER_GAME_CENTER_RESULT_FAILED);
			}
		}

		public RankingRow? GetRankingAt(int rank)
		{
			RankingRow row;
			if (_lastPage.TryGetValue(rank, out row))
			{
				return row;
			}
			return null;
		}
	}
}
