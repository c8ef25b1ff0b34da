/*
 * Tracks progress through a fixed table of item collections, each with a draw weight, a target
 * count and gifts granted on completion. Progress per collection is persisted in local user
 * settings under the collection name and cached in memory. Items come from two entry points, a
 * collectible crate reward and a lottery call. Each sets _isCrate and then calls
 * GiveOneCollectionItem. That method draws an unfinished collection by weight, advances it, checks
 * two achievements, raises the earned and finished events, remembers crate-driven completions and
 * logs an analytics event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CollectionManager : MonoBehaviour {

    /// <summary>
    /// Holds one collection's fixed definition plus its persisted progress. The params gift array
    /// is copied into a new list at construction.
    /// </summary>
    public class CollectionInfo {
        public CollectionInfo(string name, int probability, int maxNumber, params ItemWinnable[] onCompletedGifts) {
            _name = name;
            _probability = probability;
            _maxNumber = maxNumber;
            _gifts = new List<ItemWinnable>(onCompletedGifts);
        }
        #region Public Members
        /// <summary>
        /// Le nom de la collection.
        /// </summary>
        public string Name {
            get {
                return _name;
            }
        }

        /// <summary>
        /// Probabilité d'obtenir un item de la collection.
        /// </summary>
        public int Probability {
            // A relative weight, not a percentage. With no collection finished, the 20 weights
            // total 184, so CollectionLaine (50) is drawn about 27% of the time.
            get {
                return _probability;
            }
        }

        /// <summary>
        /// La quantité de collection disponible par joueur.
        /// </summary>
        public int MaxNumber {
            get {
                return _maxNumber;
            }
        }

        /// <summary>
        /// Number of unique items found in the course of the game.
        /// </summary>
        public int CurrentNumber {
            // A cache value below 0 means nothing has been read yet. The first read fetches the
            // stored value, or 0 when the key is missing, and later reads return the cache without
            // touching storage.
            get {
                if (_cachedCurrentNumber < 0) {
                    int result;
                    bool keyFound = Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, _name, out result);
                    if (!keyFound) {
                        _cachedCurrentNumber = 0;
                        return 0;
                    }
                    _cachedCurrentNumber = result;
                    return result;
                }

                return _cachedCurrentNumber;
            }
            // Writes storage and cache together. Once the count has reached MaxNumber, every later
            // write is refused with an error log, so GiveGifts runs on the write that crosses into
            // finished. With MaxNumber 5, going from 4 to 5 grants the gifts and a later 6 is
            // dropped.
            set {
                if (IsFinished) {
                    ValbezoDebug.LogError("[CollectionManager] Collection is already finished!!!");
                    return;
                }
                Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, _name, value);
                _cachedCurrentNumber = value;
                if (IsFinished) {
                    GiveGifts();
                }
            }
        }

        public List<ItemWinnable> Gifts {
            get {
                return _gifts;
            }
        }

        /// <summary>
        /// Uses &gt;=, so a stored value above MaxNumber also counts as finished.
        /// </summary>
        public bool IsFinished {
            get {
                return CurrentNumber >= _maxNumber;
            }
        }
        #endregion

        #region Private Members
        private string _name;
        private int _probability;
        private int _maxNumber;
        private List<ItemWinnable> _gifts;
        private int _cachedCurrentNumber = -1;

        /// <summary>
        /// Calls WinItem on each gift in list order. It runs inside the CurrentNumber++ of
        /// GiveOneCollectionItem, so gifts are granted before the earned and finished events fire.
        /// </summary>
        private void GiveGifts() {
            foreach (ItemWinnable itemWinnable in _gifts) {
                itemWinnable.WinItem();
            }
        }
        #endregion
    };

    #region Public Members
    /// <summary>
    /// Action triggered when an item of a collection is won.
    /// </summary>
    public static event Action<CollectionInfo> ACollectionHasBeenEarnedEvent;
    /// <summary>
    /// Raised after the item that brings a collection to its MaxNumber. Finished collections weigh
    /// 0 and are never drawn again, so it fires once per completion.
    /// </summary>
    public static event Action<CollectionInfo> CollectionHasBeenFinishedEvent;

    /// <summary>
    /// Twenty collections, walked in this order by the weighted draw. Each name is also the storage
    /// key for its progress, so renaming an entry separates it from its saved count.
    /// </summary>
    public static readonly CollectionInfo[] Collections = new CollectionInfo[] {
        new CollectionInfo("CollectionBlanc", 20, 5,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 200, ItemWinnable.ItemWinnableType.E_MONEY)),

        new CollectionInfo("CollectionMariniere", 4, 5,
            new ItemWinnable("Y_Good_SFreeze", "Sneeze_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_SNEEZE)),

        new CollectionInfo("CollectionPoisJaunes", 20, 10,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 500, ItemWinnable.ItemWinnableType.E_MONEY)),

        new CollectionInfo("CollectionTelepherique", 2, 10,
            new ItemWinnable("Y_Good_Triangle", "Triangle_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_TRIANGLE)),

        new CollectionInfo("CollectionLevres", 20, 15,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 400, ItemWinnable.ItemWinnableType.E_MONEY),
            new ItemWinnable("Y_Good_SFreeze", "Sneeze_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_SNEEZE)),

        new CollectionInfo("CollectionCatherine", 4, 15,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 750, ItemWinnable.ItemWinnableType.E_MONEY)),

        new CollectionInfo("CollectionEcossais", 10, 20,
            new ItemWinnable("Y_Good_Triangle", "Triangle_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_TRIANGLE),
            new ItemWinnable("Y_Good_SFreeze", "Sneeze_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_SNEEZE)),

        new CollectionInfo("CollectionCanard", 5, 20,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 1000, ItemWinnable.ItemWinnableType.E_MONEY)),

        new CollectionInfo("CollectionZebre", 10, 30,
            new ItemWinnable("Y_Good_Continue", "Continue_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_CONTINUE)),

        new CollectionInfo("CollectionCoeur", 2, 30,
            new ItemWinnable("Y_Good_SFreeze", "Sneeze_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_SNEEZE),
            new ItemWinnable("Y_Good_Triangle", "Triangle_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_TRIANGLE),
            new ItemWinnable("Y_Good_Continue", "Continue_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_CONTINUE)),

        new CollectionInfo("CollectionEtoile", 1, 42,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 42, ItemWinnable.ItemWinnableType.E_MONEY),
            new ItemWinnable("Y_Good_Continue", "Continue_Title", 5, ItemWinnable.ItemWinnableType.E_CONSUM_CONTINUE)),

        new CollectionInfo("CollectionLaine", 50, 50,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 1500, ItemWinnable.ItemWinnableType.E_MONEY)),

        new CollectionInfo("CollectionFleur", 5, 50,
            new ItemWinnable("Y_Good_SFreeze", "Sneeze_Title", 10, ItemWinnable.ItemWinnableType.E_CONSUM_SNEEZE)),

        new CollectionInfo("CollectionClimbers", 10, 75,
            new ItemWinnable("Y_Good_Triangle", "Triangle_Title", 5, ItemWinnable.ItemWinnableType.E_CONSUM_TRIANGLE)),

        new CollectionInfo("CollectionBananes", 3, 75,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 2500, ItemWinnable.ItemWinnableType.E_MONEY)),

        new CollectionInfo("CollectionFraise", 3, 99,
            new ItemWinnable("Y_Good_Continue", "Continue_Title", 3, ItemWinnable.ItemWinnableType.E_CONSUM_CONTINUE)),

        new CollectionInfo("CollectionBritannique", 5, 100,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 3000, ItemWinnable.ItemWinnableType.E_MONEY),
            new ItemWinnable("Y_Good_SFreeze", "Sneeze_Title", 5, ItemWinnable.ItemWinnableType.E_CONSUM_SNEEZE)),

        new CollectionInfo("CollectionSucette", 4, 250,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 2000, ItemWinnable.ItemWinnableType.E_MONEY),
            new ItemWinnable("Y_Good_Triangle", "Triangle_Title", 5, ItemWinnable.ItemWinnableType.E_CONSUM_TRIANGLE),
            new ItemWinnable("Y_Good_Continue", "Continue_Title", 3, ItemWinnable.ItemWinnableType.E_CONSUM_CONTINUE)),

        new CollectionInfo("CollectionTroue", 4, 300,
            new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 15000, ItemWinnable.ItemWinnableType.E_MONEY)),

        new CollectionInfo("CollectionFourrure", 2, 500,
            new ItemWinnable("Y_Good_Continue", "Continue_Title", 10, ItemWinnable.ItemWinnableType.E_CONSUM_CONTINUE),
            new ItemWinnable("Y_Good_Triangle", "Triangle_Title", 10, ItemWinnable.ItemWinnableType.E_CONSUM_TRIANGLE),
            new ItemWinnable("Y_Good_SFreeze", "Sneeze_Title", 10, ItemWinnable.ItemWinnableType.E_CONSUM_SNEEZE))
    };

    /// <summary>
    /// Set in Awake; null until a CollectionManager has woken.
    /// </summary>
    public static CollectionManager Instance {
        get {
            return _instance;
        }
    }

    /// <summary>
    /// Holds only completions that came from a crate reward, not lottery ones. The list grows until
    /// ResetCollectionFinishedDuringGame is called.
    /// </summary>
    public List<CollectionInfo> CollectionFinishedDuringGame {
        get {
            return collectionFinishedDuringGame;
        }
    }

    public void ResetCollectionFinishedDuringGame() {
        collectionFinishedDuringGame.Clear();
    }

    /// <summary>
    /// Reads CurrentNumber of every collection, loading any uncached value from storage. True only
    /// when all 20 are finished.
    /// </summary>
    public static bool HasCompletedAllCollections {
        get {
            return Array.TrueForAll(Collections, (CollectionInfo collection) => {
                return collection.IsFinished;
            });
        }
    }
    #endregion

    #region Private Members
    private List<CollectionInfo> collectionFinishedDuringGame = new List<CollectionInfo>();
    private static CollectionManager _instance = null;
    #endregion

    /// <summary>
    /// Subscribes to the static crate event. The static instance is the last CollectionManager to
    /// wake.
    /// </summary>
    void Awake() {
        Crate.RewardHasBeenEarnedEvent += RewardHasBeenEarned;
        _instance = this;
    }

    /// <summary>
    /// Only collectible rewards give an item. _isCrate is set first so that a completion here is
    /// recorded in CollectionFinishedDuringGame.
    /// </summary>
    void RewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int rewardAmount) {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_COLLECTIBLE) {
            _isCrate = true;
            GiveOneCollectionItem();
        }
    }

    /// <summary>
    /// Lottery path. It clears _isCrate so completions are not recorded for the game, and returns
    /// the collection that got the item, or null when all are finished.
    /// </summary>
    public CollectionInfo CollectionHasBeenEarnedInLottery() {
        _isCrate = false;
        return GiveOneCollectionItem();
    }

    /// <summary>
    /// Achievement 8 unlocks once the persisted total reaches the threshold in StaticGameData. It
    /// is checked after every item, so every later item also requests the unlock.
    /// </summary>
    void CheckAchievement8() {
        int nCollectionsEarned = 0;
        Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, "CollectionsEarned", out nCollectionsEarned);
        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, "CollectionsEarned", nCollectionsEarned + 1);
        // The stored counter is incremented on every item given. A missing key counts from 0.
        if (nCollectionsEarned + 1 >= StaticGameData.achievement08boxer) {
            Valbezo.UserGameCenterYeti.Instance.UnlockAchievements(Valbezo.EAchievementsYeti.E_ACHIEVEMENT_08);
        }
    }

    /// <summary>
    /// Needs at least one item in each of the 20 collections; a finished collection still counts as
    /// started.
    /// </summary>
    void CheckAchievement6() {
        int nNumOfCollectionsStarted = 0;
        foreach (CollectionInfo collection in Collections) {
            if (collection.CurrentNumber >= 1) {
                nNumOfCollectionsStarted++;
            }
        }
        if (nNumOfCollectionsStarted == Collections.Length) {
            Valbezo.UserGameCenterYeti.Instance.UnlockAchievements(Valbezo.EAchievementsYeti.E_ACHIEVEMENT_06);
        }
    }

    /// <summary>
    /// Shared by both entry points. It reads _isCrate, which the caller must set just before.
    /// </summary>
    private CollectionInfo GiveOneCollectionItem() {
        float totalProba = 0;
        foreach (CollectionInfo collection in Collections) {
            totalProba += collection.IsFinished ? 0 : collection.Probability;
        }
        // A zero total means every collection is finished. Callers then get null, and nothing is
        // stored, raised or logged.
        if (totalProba <= 0) {
            ValbezoDebug.LogError("[CollectionManager] Attempting to give a collection item but all the collections are completed.");
            return null;
        }
        // Weighted pick: a point is chosen in [0, total] and the cumulative weights are walked
        // until they pass it. Finished sets add 0, so they can never be chosen. For weights 20 and
        // 4 with the point at 21.5, the second set is picked.
        float probaWon = UnityEngine.Random.Range(0f, totalProba);

        // Starts at -1 so the first pass of the loop lands on index 0.
        int itemIndex = -1;
        float proba = 0;
        // The point may equal the total, so the walk also stops once the total is reached.
        while (proba <= probaWon && proba < totalProba) {
            ++itemIndex;
            proba += Collections[itemIndex].IsFinished ? 0 : Collections[itemIndex].Probability;
        }

        // Goes through the property's get and set. This persists the new count and grants the
        // gifts if this item completes the set.
        Collections[itemIndex].CurrentNumber++;
        // The achievement checks run after the item is given, so the item that completes "one of
        // each" unlocks achievement 6.
        CheckAchievement8();
        CheckAchievement6();

        // Listeners get the collection after the increment, so its CurrentNumber already includes
        // this item.
        if (ACollectionHasBeenEarnedEvent != null) {
            ACollectionHasBeenEarnedEvent(Collections[itemIndex]);
        }

        if (Collections[itemIndex].IsFinished) {
            if (CollectionHasBeenFinishedEvent != null) {
                CollectionHasBeenFinishedEvent(Collections[itemIndex]);
            }
            if (_isCrate) {
                collectionFinishedDuringGame.Add(Collections[itemIndex]);
            }
        }

        // The event name carries the collection name, and the progress value is the count after
        // this item: the first item of CollectionBlanc logs progressCollectionCollectionBlanc with
        // "1".
        Dictionary<string, string> eventParam = new Dictionary<string, string>();
        AnalitycsObserver.AddGameplayInfos(ref eventParam);
        eventParam.Add("CurrentCollectionProgress", Collections[itemIndex].CurrentNumber.ToString());
        Valbezo.Analytics.instance.LogEvent("progressCollection" + Collections[itemIndex].Name, eventParam);

        return Collections[itemIndex];
    }

    /// <summary>
    /// The name must match an entry exactly, since Equals is case-sensitive. Otherwise FindIndex
    /// returns -1 and indexing the array with it throws IndexOutOfRangeException.
    /// </summary>
    public CollectionInfo GetCollectionInfoByName(string collectionName) {
        return Collections[Array.FindIndex(Collections, (CollectionInfo collec) => collec.Name.Equals(collectionName))];
    }

    /// <summary>
    /// Set by each entry point right before GiveOneCollectionItem; true means the item came from a
    /// crate reward.
    /// </summary>
    private bool _isCrate = false;
}
