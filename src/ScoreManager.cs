/*
 * Tracks one mission's points, kills, climbs, crate dollars, item uses and unpaused time by
 * listening to static game events. When the mission ends, it folds the results into persisted
 * lifetime stats, high scores, bonus money, XP and player level. Awake publishes this instance
 * through the shared in-game scene accessor and subscribes every handler. OnStartExitScene removes
 * them, either at scene exit or from OnDestroy. WaveManager's end event runs EndMission, which
 * sets the flag that the end-only getters check and that OnDisable uses to decide whether to
 * report a quit. The static members read and update level and XP directly from the user preference
 * store.
 */
using Valbezo;
using UI;
using UnityEngine;
using System;
using System.Collections.Generic;
using Valbezo.Game;
using Valbezo.Restrict;

public class ScoreManager : MonoBehaviour
{
    #region public::int
    /// <summary>
    /// nbPoints is the hittable's base value before the multiplier, and the multiplier is passed
    /// separately so listeners can show both.
    /// </summary>
    public delegate void PointsHaveBeenEarned(int nbPoints, int currentMultipler, Hittable deadObject);
    public event PointsHaveBeenEarned PointsHaveBeenEarnedEvent;
    /// <summary>
    /// Static twin of PointsHaveBeenEarnedEvent, raised right after it with the same arguments, so
    /// listeners do not need a ScoreManager instance.
    /// </summary>
    public static event PointsHaveBeenEarned PointsEarnedEvent;    
    
    public delegate void DollarsHaveBeenEarned(int nbDollars, Crate sender);
    public event DollarsHaveBeenEarned DollarsHaveBeenEarnedEvent;
    
    /// <summary>
    /// Raised from Update with the count of whole unpaused seconds announced so far, at most once
    /// per frame.
    /// </summary>
    public static event Action<int> SecondsHavePassed;

    /// <summary>
    /// EndMission sets this to the level snapshot taken before this mission's XP was credited, on
    /// both the easy and the normal branch.
    /// </summary>
    public ScoreManager.LevelInfo PreviousLevelInfo
    {
        get { return _previousLevelInfo; }
        set { _previousLevelInfo = value; }
    }

    public float MissionTime {
        get { return _missionTime; }
    }

    public int NbPoints {
        get { return _nbPoints; }
    }

    /// <summary>
    /// Meaningful only after EndMission. CheckHighScore loads the stored best into it, then
    /// replaces it with this mission's points when they beat that best.
    /// </summary>
    public int HighScoreForThisMission {
        get {
            LogIfMissionHasNotEnded("HighScoreForThisMission");
            return _highScoreInThisMission; }
    }

    public bool IsHighScore {
        get {
            LogIfMissionHasNotEnded("IsHighScore");
            return _isHighScore; }
    }

    /// <summary>
    /// Counts crate dollars only; the end-of-mission bonus is kept separately in
    /// NbBonusDollarsEarnedThisMission.
    /// </summary>
    public int NbDollarsEarnedThisMission {
        get { return _nbDollarsInCrate; }
    }

    public int NbBonusDollarsEarnedThisMission {
        get {
            LogIfMissionHasNotEnded("NbBonusDollarsEarnedThisMission");
            return _nbBonusDollars; }
    }

    public int NbKilledThisMission {
        get { return _nbKilledThisMission; }
    }

    public int NbClimbedThisMission {
        get { return _nbClimbedThisMission; }
    }

    public bool HasBeenPromotedThisMission {
        get {
            LogIfMissionHasNotEnded("HasBeenPromotedThisMission");
            return _hasBeenPromotedThisMission; }
    }

    /// <summary>
    /// Holds the XP actually credited by GiveXp after clamping at the next level. It is 0 in the
    /// easy level, where EndMission skips ProcessXp.
    /// </summary>
    public int NbXpEarned {
        get {
            LogIfMissionHasNotEnded("NbXpEarned");
            return _nbXpEarned; }
    }

    /// <summary>
    /// One row of the static level table. GiveXp compares the per-level TotalXp against
    /// xpThreshold, so the threshold is the XP needed inside this level, not a lifetime total.
    /// </summary>
    public class Level
    {
        public string levelKeyLoc;
        public string levelSpriteName;
        public int xpThreshold;
        public string itemUnlock;
        public Level(string name, string spriteName, int upToXp, string item)
        {
            levelKeyLoc = name;
            levelSpriteName = spriteName;
            xpThreshold = upToXp;
            itemUnlock = item;
        }

        /// <summary>
        /// Writes the same preference key that the LevelIndex setter uses, so this overwrites the
        /// index stored there.
        /// </summary>
        public void ThisLevelHasBeenReached(int levelIndex)
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerLevelIndex", levelIndex);
        }
    }

    /// <summary>
    /// Snapshot of the stored level and XP built by GetCurrentLevelInfo; later changes to the
    /// stored values do not update it.
    /// </summary>
    public class LevelInfo
    {
        public LevelInfo()
        {
        }

        public string keyLoc;
        public string itemUnlock;
        public string spriteName;
        public int nextLevelXp;
        public int currentXp;
        public int levelIndex;

        public override string ToString ()
        {
            return "[LevelInfo] : " + keyLoc + " currentXp = " + currentXp + " progression = " + Progression;
        }

        /// <summary>
        /// Returns nextLevelXp itself. TotalXp restarts at each level, so the threshold already is
        /// the delta for the current level.
        /// </summary>
        public int CurrentLevelDeltaXp
        {
            get {
                return nextLevelXp; }
        }

        public string ItemUnlock
        {
            get { return itemUnlock; }
        }

        /// <summary>
        /// For example, currentXp 30 with nextLevelXp 120 gives 0.25. A threshold of 0 or less
        /// returns 1 instead of dividing by zero, and the clamp caps overflow at 1.
        /// </summary>
        public float Progression
        {
            get
            {
                if (CurrentLevelDeltaXp <= 0)
                    return 1f;
                return Mathf.Clamp01((float)currentXp / (float)nextLevelXp);
            }
        }

        public int CurrentXpInLevel
        {
            get { return currentXp; }
        }
    }
    #endregion

    #region public::function
    /// <summary>
    /// The tutorial shares the easy mission's key, matching how CheckHighScore stores it. The
    /// method returns -1 when nothing is stored, so "no score yet" differs from a stored 0.
    /// </summary>
    public static int HighScore(WaveManager.EMission eMission)
    {
        var score = 0;
        var mission = eMission == WaveManager.EMission.E_MISSION_TUTO ? WaveManager.EMission.E_MISSION_EASY : eMission;
        var key = mission + "HighScore";
        if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key, out score))
            score = -1;
        return score;
    }

    /// <summary>
    /// The key is just the mission enum's text, which EndMission sets to true on a victory.
    /// </summary>
    public static bool MissionIsWon(WaveManager.EMission eMission)
    {
        bool bResult = false;
        if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "" + eMission, out bResult))
            return false;
        return bResult;
    }

    /// <summary>
    /// These three totals are read back from the keys that SaveScores adds to at every mission end.
    /// </summary>
    public static float TotalTimePlayed
    {
        get {
            var result = 0f;
            UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalTimePlayed",
                                                 out result);
            return result;
        }
    }

    public static int TotalScore
    {
        get {
            var result = 0;
            UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalScore",
                                                 out result);
            return result;
        }
    }

    public static int TotalEnemiesKilled
    {
        get {
            var result = 0;
            UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalEnemiesKilled",
                                                 out result);
            return result;
        }
    }

    /// <summary>
    /// Unsubscribes if that has not already happened, then releases the static accessor. After
    /// this, Instance returns null.
    /// </summary>
    void OnDestroy()
    {
        if (_registeredOnExitScene)
            this.OnStartExitScene();
        _accessor.DismissAccessor();
        _accessor = null;
    }

    /// <summary>
    /// If the component is disabled before EndMission has run, the game is still counted as played
    /// and reported under the quit-game analytics event. Otherwise the end-mission path has already
    /// counted and reported it.
    /// </summary>
    void OnDisable()
    {
        if (!_hasProcessEndMission)
        {
            ValbezoDebug.Log("[ScoreManager] OnDisable() and end mission has not yet been processed.");
            GamesPlayed++;
            // Only crate dollars are sent here, because the end bonus is granted solely by
            // EndMission.
            FlurryMissionEvents(this.NbDollarsEarnedThisMission, this.NbPoints, (int)this._missionTime, this._nbUsedSneeze, this._nbUsedTriangle, this._nbUsedContinues, this.GamesPlayed, "gameplayCorrectedQuitGame");
        }
        else
        {
            ValbezoDebug.Log("[ScoreManager] OnDisable() nothing to do.");
        }
    }

    #endregion

    #region private::int
    /// <summary>
    /// Static and shared by all ScoreManager objects: Awake overwrites it and OnDestroy nulls it,
    /// and Instance resolves through it.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;
    private int _nbKilledThisMission = 0;
    private int _nbClimbedThisMission = 0;
    private int _nbPoints = 0;
    private int _nbUsedContinues;
    private int _nbUsedSneeze = 0;
    private int _nbUsedTriangle = 0;
    private bool _missionHasBeenSurrendered;
    private int _highScoreInThisMission;
    private bool _isHighScore = false;
    private int _nbDollarsInCrate = 0;
    private int _nbBonusDollars;
    private int _nbXpEarned;
    private ScoreManager.LevelInfo _previousLevelInfo;
    /// <summary>
    /// The last whole mission second announced through SecondsHavePassed.
    /// </summary>
    private float _lastMissionTimeEvent;
    private float _missionTime = 0f;
    /// <summary>
    /// Set as the first step of EndMission. It gates the end-only getters and the OnDisable quit
    /// report.
    /// </summary>
    private bool _hasProcessEndMission;
    private bool _hasBeenPromotedThisMission;
    private bool _registeredOnExitScene = false;
    /// <summary>
    /// Stored count of games played, read as 0 when missing. It is incremented by EndMission, or by
    /// OnDisable when EndMission has not run.
    /// </summary>
    private int GamesPlayed
    {
        get
        {
            int gamesPlayed = 0;
            if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "numberOfGamesPlayed", out gamesPlayed))
            {
                return 0;
            }
            return gamesPlayed;
        }
        set
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "numberOfGamesPlayed", value);
        }
    }
    #endregion

    #region public::static::accessor
    /// <summary>
    /// Returns null before any Awake or after OnDestroy. Otherwise it returns whatever instance the
    /// scene holds, which Awake sets to this.
    /// </summary>
    public static ScoreManager Instance
    {
        get { return _accessor == null ? null : _accessor.InGameSceneInstance.ScoreManagerInstance; }
    }
    #endregion

    #region private::function
    /// <summary>
    /// Every subscription made here except SceneIsReadyEvent is undone in OnStartExitScene; setting
    /// the flag lets OnDestroy know that cleanup is still owed.
    /// </summary>
    void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.ScoreManagerInstance = this;
        Hittable.onHittableDiedGlobalEvent += SomethingHasDied;
        Crate.RewardHasBeenEarnedEvent += EarnDollars;
        WaveManager.MissionHasReallyFinishedEvent += EndMission;
        WaveManager.ContinueHasBeenUsedEvent += ContinueHasBeenUsed;
        WaveManager.MissionHasBeenSurrendered += MissionHasBeenSurrendered;
        Character.SomethingHappenToAnyCharacter += HandleCharacterSomethingHappenToAnyCharacter;
        Sneeze.HasBeenUsed += SneezeHasBeenUsed;
        Triangle.HasBeenUsed += TriangleHasBeenUsed;
        WaveManager.SceneIsReadyEvent += HandleSceneIsReady;
        InGameScene.StartExitInGameSceneEvent += this.OnStartExitScene;
        _registeredOnExitScene = true;
    }

    /// <summary>
    /// Drops any time that accumulated before the scene reported ready, and unsubscribes so that
    /// only the first ready signal resets the clock.
    /// </summary>
    private void HandleSceneIsReady()
    {
        _missionTime = 0f;
        WaveManager.SceneIsReadyEvent -= HandleSceneIsReady;
    }

    /// <summary>
    /// A death or a hit while frozen counts as a kill, both in the mission counter and in a
    /// persisted per-type counter. That counter starts at 1 when no value is stored yet. An
    /// end-of-climb event counts as a climb.
    /// </summary>
    private void HandleCharacterSomethingHappenToAnyCharacter(GameObject character, Character.ECharacterEventType eEventType)
    {
        if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_DIED || eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HIT_WHEN_FROZEN)
        {
            var currentCharacter = character.GetComponent<Character>();
            int charactersKilledCounter;
            // For a character type whose enum text is X, the key becomes "totalXKilled".
            string key = "total" + currentCharacter.characterType.ToString() + "Killed";
            if (UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key, out charactersKilledCounter))
            {
                UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key, charactersKilledCounter + 1);
            }
            else
            {
                UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key, 1);
            }
            _nbKilledThisMission++;
        }
        else if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_END_CLIMBING)
        {
            _nbClimbedThisMission++;
        }
    }

    /// <summary>
    /// Adds base points times the current multiplier; for example, 10 points at multiplier 3 adds
    /// 30, while the events receive 10 and 3. Once the running total reaches the achievement
    /// threshold, the unlock call repeats on every later scoring death.
    /// </summary>
    void SomethingHasDied(Hittable deadHittable)
    {
        if (deadHittable.scoreProperties.participateInScore)
        {
            var nbPoints = deadHittable.scoreProperties.numberOfPoint;
            _nbPoints += nbPoints * PowerUpManager.Instance.Multiplier;
            if (_nbPoints >= StaticGameData.achievement12points) {
                UserGameCenterYeti.Instance.UnlockAchievements(Valbezo.EAchievementsYeti.E_ACHIEVEMENT_12);
            }
            if (PointsHaveBeenEarnedEvent != null)
                PointsHaveBeenEarnedEvent(nbPoints, PowerUpManager.Instance.Multiplier, deadHittable);
            if (PointsEarnedEvent != null)
                PointsEarnedEvent(nbPoints, PowerUpManager.Instance.Multiplier, deadHittable);
        }
    }

    /// <summary>
    /// Only the two dollar reward types are handled; every other crate reward is ignored here.
    /// </summary>
    void EarnDollars(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_DOLLARS || eRewardType == CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS)
        {
            GiveMoneyInCrates(amount);
            if (DollarsHaveBeenEarnedEvent != null)
            {
                DollarsHaveBeenEarnedEvent(amount, sender);
            }
        }
    }

    /// <summary>
    /// Credits the shop's money item right away and adds to the mission total. It then checks the
    /// coin achievement and adds the amount to the lifetime "MoneyEarnsInCrates" counter, which
    /// starts from 0 when missing.
    /// </summary>
    private void GiveMoneyInCrates(int amount)
    {
        Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(amount);
        _nbDollarsInCrate += amount;
        if (_nbDollarsInCrate >= StaticGameData.achievement09coins) {
            UserGameCenterYeti.Instance.UnlockAchievements(Valbezo.EAchievementsYeti.E_ACHIEVEMENT_09);
        }
        int moneyEarns;
        if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "MoneyEarnsInCrates", out moneyEarns))
        {
            moneyEarns = 0;
        }
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "MoneyEarnsInCrates", moneyEarns + amount);
    }
    #endregion

    #region private::update

    /// <summary>
    /// Clears the flag so that OnDestroy does not repeat this cleanup. SceneIsReadyEvent is not
    /// listed here because HandleSceneIsReady removes itself.
    /// </summary>
    private void OnStartExitScene()
    {
        Hittable.onHittableDiedGlobalEvent -= SomethingHasDied;
        Crate.RewardHasBeenEarnedEvent -= EarnDollars;
        WaveManager.MissionHasReallyFinishedEvent -= EndMission;
        WaveManager.ContinueHasBeenUsedEvent -= ContinueHasBeenUsed;
        WaveManager.MissionHasBeenSurrendered -= MissionHasBeenSurrendered;
        InGameScene.StartExitInGameSceneEvent -= this.OnStartExitScene;
        Sneeze.HasBeenUsed -= SneezeHasBeenUsed;
        Triangle.HasBeenUsed -= TriangleHasBeenUsed;
        _registeredOnExitScene = false;
        Character.SomethingHappenToAnyCharacter -= HandleCharacterSomethingHappenToAnyCharacter;
    }

    /// <summary>
    /// The clock only runs while the game is unpaused and the mission is unfinished. The counter
    /// advances at most one second per frame, so a long frame catches up over later frames. For
    /// example, with time at 2.3 and 1 last announced, 1.3 &gt; 1, so 2 is announced.
    /// </summary>
    void Update()
    {
        if (!InGameScene.Paused && !WaveManager.Instance.MissionIsFinished)
        {
            _missionTime += Time.deltaTime;
            if (_missionTime - _lastMissionTimeEvent > 1f)
            {
                _lastMissionTimeEvent += 1f;
                if (SecondsHavePassed != null)
                    SecondsHavePassed(Mathf.FloorToInt(_lastMissionTimeEvent));
            }
        }
    }

    /// <summary>
    /// These usage counters feed only the analytics events built by FlurryMissionEvents.
    /// </summary>
    private void ContinueHasBeenUsed()
    {
        _nbUsedContinues++;
    }

    private void SneezeHasBeenUsed()
    {
        _nbUsedSneeze++;
    }

    private void TriangleHasBeenUsed()
    {
        _nbUsedTriangle++;
    }

    void MissionHasBeenSurrendered()
    {
        _missionHasBeenSurrendered = true;
    }

    /// <summary>
    /// The order matters. The flag is set first so that the getters used below stop logging errors.
    /// The high score is checked before bonus money is granted. XP is processed before the
    /// promotion check. Synchronize runs last so that all preference writes from this call are
    /// flushed together.
    /// </summary>
    void EndMission(bool bVictory, WaveManager.MissionDescription missionDescription)
    {
        ValbezoDebug.Log("[ScoreManager] EndMission()");
        _hasProcessEndMission = true;
        bool hasWinForTheFirstTime = false;
        GamesPlayed++;
        if (bVictory)
        {
            // The tutorial's win is stored under the easy mission key.
            var key = missionDescription.missionType == WaveManager.EMission.E_MISSION_TUTO ? WaveManager.EMission.E_MISSION_EASY : missionDescription.missionType;
            // This counts as a first win when the key is missing or still false; the key is then
            // set to true either way.
            if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "" + key, out hasWinForTheFirstTime) || !hasWinForTheFirstTime)
            {
                hasWinForTheFirstTime = true;
            }
            else
            {
                hasWinForTheFirstTime = false;
            }
            UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "" + key, true);
        }
        CheckTimes(missionDescription);
        CheckHighScore(missionDescription);
        // Bonus money is granted on a win and on a loss. The returned amount is added to crate
        // dollars for the loss report.
        var moneyEveryTimeWeDie = GiveMoneyInBonus(_nbPoints, missionDescription.missionType);
        if (!bVictory)
        {
            FlurryMissionEvents(moneyEveryTimeWeDie + this.NbDollarsEarnedThisMission, this.NbPoints, (int)this._missionTime, this._nbUsedSneeze, this._nbUsedTriangle, this._nbUsedContinues, this.GamesPlayed, "gameplayCorrectedLoseGame");
        }
        
        // The easy level grants no XP and no promotion, but still takes a level snapshot so that
        // PreviousLevelInfo is set.
        if (MenuYeti.Instance.IsInEasyLevel)
        {
            _nbXpEarned = 0;
            _hasBeenPromotedThisMission = false;
            _previousLevelInfo = GetCurrentLevelInfo();
        }
        else
        {
            ProcessXp();
        }
        
        if (_hasBeenPromotedThisMission)
        {
            var currentUserGameLevelOnPromotion = new Dictionary<string, string>();
            
            AnalitycsObserver.AddGameplayInfos(ref currentUserGameLevelOnPromotion);
            
            Valbezo.Analytics.instance.LogEvent("progressLevelUp", currentUserGameLevelOnPromotion);
        }
        SaveScores();
        UserSettings.Instance.Synchronize();
    }

    /// <summary>
    /// "BestTime" keeps the longest mission time across all missions, starting from 0 when missing.
    /// "TimesPlayed" is incremented on every call.
    /// </summary>
    private void CheckTimes(WaveManager.MissionDescription missionDescription)
    {
        var key = "BestTime";
        var bestTimeInAllDaHistory = 0f;
        if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key, out bestTimeInAllDaHistory))
            bestTimeInAllDaHistory = 0f;
        if (this._missionTime > bestTimeInAllDaHistory)
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key, this._missionTime);
        }
        const string numberOfTimesPlayedSaved = "TimesPlayed";
        int howMayTimesRun;
        if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, numberOfTimesPlayedSaved, out howMayTimesRun))
            howMayTimesRun = 0;
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, numberOfTimesPlayedSaved, howMayTimesRun + 1);
    }

    /// <summary>
    /// A score equal to the stored best is not a new high score. For example, with a stored 500 and
    /// 800 points, the bonus is 300 and 800 is saved. With nothing stored, the bonus is the full
    /// score.
    /// </summary>
    private void CheckHighScore(WaveManager.MissionDescription missionDescription)
    {
        var mission = missionDescription.missionType == WaveManager.EMission.E_MISSION_TUTO ? WaveManager.EMission.E_MISSION_EASY : missionDescription.missionType;
        var key = mission.ToString() + "HighScore";
        int bonusToBeGiven = 0;
        bool canGetHighScore = UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key,
                                    out _highScoreInThisMission);
        if (!canGetHighScore || this._nbPoints > _highScoreInThisMission)
        {
            _isHighScore = true;
            bonusToBeGiven = canGetHighScore
                                 ? this._nbPoints - _highScoreInThisMission
                                 : this._nbPoints;
            _highScoreInThisMission = this._nbPoints;
            UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key, this._nbPoints);
                // Only the raise over the old best is added, so "SurvivalScore" grows by exactly
                // each improvement of any mission's high score. That new total is what gets
                // submitted to the leaderboard.
                ELeaderboardsYeti leaderBoard;
                var preferenceName = "SurvivalScore";
                leaderBoard = ELeaderboardsYeti.E_LEADERBOARD_SURVIVAL;
                int score;
                if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES,
                                                          preferenceName,
                                                          out score))
                    score = 0;
                UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, preferenceName,
                                                     score +
                                                     bonusToBeGiven);

                UserGameCenter.Instance.SubmitRanking((uint) leaderBoard, score + bonusToBeGiven, null);
                WinRTLiveTilesManagerYeti.Instance.UpdateTiles();
        }
    }

    /// <summary>
    /// Time, score and kills are summed into lifetime totals. The climber figure keeps the maximum
    /// for a single mission instead of a sum. "NumberGamedPlayed" is incremented on every mission
    /// end.
    /// </summary>
    private void SaveScores()
    {
        float timePlayed = 0f;
        UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalTimePlayed", out timePlayed);
        timePlayed += _missionTime;
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalTimePlayed",
                                             timePlayed);
        int overallScore = 0;
        UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalScore",
                                             out overallScore);
        overallScore += _nbPoints;
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalScore",
                                             overallScore);
        int oldCharacterKilled = 0;
        UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalEnemiesKilled",
                                             out oldCharacterKilled);
        oldCharacterKilled += _nbKilledThisMission;
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalEnemiesKilled",
                                             oldCharacterKilled);

        int oldClimbableClimbed = 0;
        UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "NumberClimbersKilledMax",
                                             out oldClimbableClimbed);
        if (oldClimbableClimbed < _nbClimbedThisMission) {
            oldClimbableClimbed = _nbClimbedThisMission;    
        }
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "NumberClimbersKilledMax",
                                             oldClimbableClimbed);
                                             
        int oldNumberGamePlayed = 0;
        UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "NumberGamedPlayed",
                                             out oldNumberGamePlayed);
        oldNumberGamePlayed++;
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "NumberGamedPlayed",
                                             oldNumberGamePlayed);
    }

    /// <summary>
    /// The hard mission uses the hard factor and every other mission uses the easy one. The result
    /// is floored; for example, 1234 points at a factor of 0.1 would give 123 dollars, credited and
    /// added to "MoneyEarnsInBonus".
    /// </summary>
    private int GiveMoneyInBonus(int nbPoints, WaveManager.EMission eMission)
    {
        float bonusFactor = eMission == WaveManager.EMission.E_MISSION_HARD ? StaticGameData.scoreToDollarBonusFactorHard : StaticGameData.scoreToDollarBonusFactorEasy;
        this._nbBonusDollars = Mathf.FloorToInt(nbPoints * bonusFactor);
        Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(_nbBonusDollars);
        int moneyEarnsInBonus;
        if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "MoneyEarnsInBonus", out moneyEarnsInBonus))
        {
            moneyEarnsInBonus = 0;
        }
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "MoneyEarnsInBonus", moneyEarnsInBonus + this._nbBonusDollars);
        return this._nbBonusDollars;
    }

    /// <summary>
    /// The snapshot is taken before crediting so that promotion can be detected by comparing level
    /// indices. GiveXp has already stored the new index before ThisLevelHasBeenReached writes it
    /// again.
    /// </summary>
    private void ProcessXp()
    {
        _previousLevelInfo = GetCurrentLevelInfo();
        // XP is mission seconds times the factor, floored. For example, 95.7 s at a factor of 2
        // gives 191.
        _nbXpEarned = Mathf.FloorToInt(_missionTime*StaticGameData.timeToXpFactor);
        _nbXpEarned = GiveXp(_nbXpEarned, true);
        ScoreManager.LevelInfo currentLevelInfo = GetCurrentLevelInfo();
        if (currentLevelInfo.levelIndex > _previousLevelInfo.levelIndex)
        {
            _hasBeenPromotedThisMission = true;
            StaticGameData.levels[currentLevelInfo.levelIndex].ThisLevelHasBeenReached(currentLevelInfo.levelIndex);
        }
    }

    /// <summary>
    /// Integer division rounds values down into buckets: coins to 10s, score to 50s and seconds to
    /// 5s. For example, 47 coins become 40, 1234 points become 1200 and 63 s become 60. The other
    /// counts are sent unchanged.
    /// </summary>
    private static void FlurryMissionEvents(int totalMoneyOverMission, int score, int missionTime, int sneezesUsed, int trianglesUsed, int nbUseOfContinues, int numberOfGamesPlayed, string sEventName)
    {
        Dictionary<string, string> flurryGameInfo = new Dictionary<string, string>();
        flurryGameInfo.Add("CoinsInGame", (totalMoneyOverMission / 10 * 10).ToString());
        flurryGameInfo.Add("ScoreInGame", (score / 50 * 50).ToString());
        flurryGameInfo.Add("TimeInGame", (missionTime / 5 * 5).ToString());
        flurryGameInfo.Add("SneezesUsed", sneezesUsed.ToString());
        flurryGameInfo.Add("TrianglesUsed", trianglesUsed.ToString());
        flurryGameInfo.Add("ContinuesUsed", nbUseOfContinues.ToString());
        flurryGameInfo.Add("GamesPlayed", numberOfGamesPlayed.ToString());
        Valbezo.Analytics.instance.LogEvent(sEventName, flurryGameInfo);
    }
    #endregion

    #region helper::private::function
    /// <summary>
    /// Only logs an error; the getter still returns its current value.
    /// </summary>
    private void LogIfMissionHasNotEnded(string sGetter)
    {
        if (!_hasProcessEndMission)
        {
            ValbezoDebug.LogError(sGetter + " should not be accessed before end mission has been processed!!!");
        }
    }
    #endregion

    #region helper::public::static::level

    private static int CurrentMissionIndex()
    {
        int currentMissionIndex = 0;
        // Counts maps won on easy in order and stops at the first one not won. When every map is
        // won, the result equals mapInfos.Length; CurrentMissionName then names the last map.
        foreach (StaticGameData.MapInfo current in StaticGameData.mapInfos)
        {
            bool hasWinMap = false;
            // The key per map is the map name followed by the easy mission enum's text, so only
            // easy wins move this index.
            if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, current.mapName + WaveManager.EMission.E_MISSION_EASY, out hasWinMap) || !hasWinMap)
            {
                break;
            }
            currentMissionIndex++;
        }
        return currentMissionIndex;
    }

    /// <summary>
    /// The clamp keeps the index inside mapInfos once every map has been won.
    /// </summary>
    public static string CurrentMissionName()
    {
        return StaticGameData.mapInfos[Mathf.Min(ScoreManager.CurrentMissionIndex(), StaticGameData.mapInfos.Length - 1)].mapName;
    }

    /// <summary>
    /// One-based, and not clamped: with 3 maps all won, this returns 4.
    /// </summary>
    public static int CurrentMissionNumber()
    {
        return ScoreManager.CurrentMissionIndex() + 1;
    }

    /// <summary>
    /// TotalXp is the XP within the current level, and a call raises the level by at most one. With
    /// threshold 100, 80 stored and 50 given, clamping credits 20 and stores 0, while not clamping
    /// credits 50 and stores 30. In both cases the index goes up by one. At the last level, nothing
    /// is stored and 0 is credited. Below the threshold, the whole amount is added.
    /// </summary>
    private static int GiveXp(int amount, bool clampAtNextLevel)
    {
        var currentTotalXp = TotalXp;
        ScoreManager.LevelInfo currentPlayerLevel = GetCurrentLevelInfo();
        var creditedXp = 0;
        if (currentPlayerLevel.nextLevelXp <= currentTotalXp + amount)
        {
            if (LevelIndex >= StaticGameData.levels.Length - 1)
            {
                creditedXp = 0;
            }
            else
            {
                creditedXp = clampAtNextLevel ? currentPlayerLevel.nextLevelXp - currentTotalXp : amount;
                TotalXp = clampAtNextLevel ? 0 : amount + currentTotalXp - currentPlayerLevel.nextLevelXp;
                LevelIndex = Mathf.Min(StaticGameData.levels.Length - 1, LevelIndex + 1);
            }
        }
        else
        {
            creditedXp = amount;
            TotalXp = amount + currentTotalXp;
        }
        return creditedXp;
    }

    /// <summary>
    /// Reads the stored index and XP on every call. A stored index outside the levels array would
    /// throw on the lookup.
    /// </summary>
    public static ScoreManager.LevelInfo GetCurrentLevelInfo()
    {
        ScoreManager.LevelInfo levelInfo = new ScoreManager.LevelInfo();
        ScoreManager.Level level = StaticGameData.levels[LevelIndex];
        levelInfo.currentXp = TotalXp;
        levelInfo.levelIndex = LevelIndex;
        levelInfo.nextLevelXp = level.xpThreshold;
        levelInfo.keyLoc = level.levelKeyLoc;
        levelInfo.spriteName = level.levelSpriteName;
        levelInfo.itemUnlock = level.itemUnlock;
        return levelInfo;
    }

    /// <summary>
    /// One-based level number for display.
    /// </summary>
    public static int GetCurrentLevel()
    {
        return LevelIndex + 1;
    }

    /// <summary>
    /// Reads 0 when no value is stored. The setter is private, so within this class only GiveXp
    /// changes the value.
    /// </summary>
    public static int TotalXp
    {
        get
        {
            int totalXp = 0;
            if (UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "totalXp", out totalXp))
            {
                return totalXp;
            }
            return 0;
        }
        private set
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "totalXp", value);
        }
    }

    /// <summary>
    /// Reads 0 when no value is stored. Its key is also written by Level.ThisLevelHasBeenReached.
    /// </summary>
    public static int LevelIndex
    {
        get
        {
            int playerLevelIndex = 0;
            if (UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerLevelIndex", out playerLevelIndex))
            {
                return playerLevelIndex;
            }
            return 0;
        }
        private set
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerLevelIndex", value);
        }
    }
    #endregion
}
