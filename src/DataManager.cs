/// <summary>
/// Game-wide progress and selection state over the saved PersistentObjectData. It tracks the chosen
/// pack and level, turns them into flat indices of 6 levels per pack, and records stars, unlocks,
/// bought and upgraded cars, rewards and the first purchase. setNextLevel and setLastLevel move the
/// selection and pass it on to LevelContainer.
/// </summary>
public class DataManager : BaseDataManager {
    public const int globalMaxPacks = 3;
    public const int levelsPerPack = 6;
    public const int globalTotalLevels = 18;
    internal bool isMenuActive;
    internal bool isMoreGamesActive;
    internal int currentPack;
    internal int currentLevel;
    internal int defaultScreen = -1;
    internal bool defaultPanel = true;
    internal int maxPacks = 3;
    internal int crosspromotionGameIndex = -1;
    public DataManager() {
    }
    public static DataManager Instance {
        get {
            // Reads the instance kept by the persistent singleton base and casts it to this
            // subclass.
            return (DataManager)CustomUnitySingletonPersistent<BaseDataManager>._instance;
        }
    }
    /// <summary>
    /// Grants the next unclaimed reward while it stays below maxRewards. Reward index 0 marks
    /// crosspromotionRewards[0] and buys car 2; otherwise 2000 diamonds are added.
    /// </summary>
    public void activateReward(int maxRewards) {
        if (currentRewardIndex < maxRewards) {
            persistentObject.boughtCars[currentRewardIndex + 2] = true;
            persistentObject.crosspromotionRewards[currentRewardIndex] = true;
        } else {
            persistentObject.diamonds += 2000;
        }
    }
    /// <summary>
    /// Returns the first unclaimed reward slot. When all 30 slots are claimed it returns the last
    /// index, 29.
    /// </summary>
    public int currentRewardIndex {
        get {
            for (int index = 0; index < persistentObject.crosspromotionRewards.Length; index++) {
                if (!persistentObject.crosspromotionRewards[index]) {
                    return index;
                }
            }
            return persistentObject.crosspromotionRewards.Length - 1;
        }
    }
    public int totalLevels {
        get {
            // With maxPacks at 3 this gives 18, the number of unlock and star entries that are
            // read.
            return maxPacks * levelsPerPack;
        }
    }
    public int allLevels {
        get {
            return 15;
        }
    }
    public PersistentObjectData persistentObject {
        get {
            return base.persistentObject as PersistentObjectData;
        }
    }
    public int currentLevelNormal {
        get {
            // Flat index into the level arrays: pack 1, level 2 gives 2 + 6 × 1 = 8.
            return currentLevel + levelsPerPack * currentPack;
        }
    }
    public int currentTrack {
        get {
            return currentLevel;
        }
    }
    /// <summary>
    /// Stars on levels that are not unlocked are left out of the sum.
    /// </summary>
    public decimal totalStars {
        get {
            int totals = 0;
            for (int i = 0; i < totalLevels; i++) {
                if (persistentObject.unlockLevels[i]) {
                    totals += persistentObject.starsLevels[i];
                }
            }
            return totals;
        }
    }
    public void unlockLockedCar() {
        if (persistentObject.lockedCars > 0) {
            persistentObject.lockedCars--;
        }
    }
    public void resetProgress() {
        persistentObject.resetProgress();
    }
    public void levelComplete(int place) {
        // Keeps the best result earned so far, then unlocks the following flat index. Completing
        // index 17 writes index 18, which the 19-entry arrays hold.
        persistentObject.starsLevels[currentLevelNormal] = UnityEngine.Mathf.Max(place, persistentObject.starsLevels[currentLevelNormal]);
        persistentObject.unlockLevels[currentLevelNormal + 1] = true;
    }
    /// <summary>
    /// Level 5 is the last in a pack, so the selection moves to level 0 of the next pack, and after
    /// pack 2 it wraps back to pack 0.
    /// </summary>
    public void setNextLevel() {
        if (currentLevel < 5) {
            currentLevel++;
        } else {
            if (currentPack < 2) {
                currentPack++;
            } else {
                currentPack = 0;
            }
            currentLevel = 0;
        }
        CustomUnitySingleton<LevelContainer>.Instance.setActiveLevel(currentLevel, currentTrack);
    }
    public int returnNextLevel() {
        return currentLevel;
    }
    public bool isPackActive(int pack) {
        return pack < maxPacks;
    }
    public bool isLevelActive(int pack, int level) {
        // Pack 0 level 0 is always playable, whatever the saved unlocks say.
        return (pack == 0 && level == 0) || persistentObject.unlockLevels[level + levelsPerPack * pack];
    }
    public void buyNewCar(int index) {
        persistentObject.boughtCars[index] = true;
    }
    public void upgradeCar(int index, int level) {
        persistentObject.globalUpgradeLevel[index] = level;
    }
    public void gameFinished() {
        persistentObject.gameFinished = true;
    }
    /// <summary>
    /// Stops at the highest active pack, which is pack 2 while maxPacks is 3, and picks its highest
    /// unlocked level. If that pack has none unlocked, the outer break still runs and the selection
    /// stays as it was.
    /// </summary>
    public void setLastLevel() {
        for (int i = maxPacks - 1; i >= 0; i--) {
            if (isPackActive(i)) {
                for (int j = 5; j >= 0; j--) {
                    if (isLevelActive(i, j)) {
                        currentPack = i;
                        currentLevel = j;
                        break;
                    }
                }
                break;
            }
        }
    }
    public void onPurchase() {
        // The persisted flag means the Spender analytics event is sent only on the first purchase
        // ever made.
        if (!persistentObject.analyticsUserType) {
            persistentObject.analyticsUserType = true;
            AnalyticsManager analytics = CustomUnitySingletonPersistent<AnalyticsManager>.Instance;
            System.Collections.Generic.Dictionary<string, object> paramObject = new System.Collections.Generic.Dictionary<string, object>();
            paramObject.Add("Spender", 1);
            analytics.SendEventHit("Spender", paramObject);
        }
    }
    public int getLevelNormal(int i) {
        // Same mapping as currentLevelNormal, but for level i inside the current pack.
        return levelsPerPack * currentPack + i;
    }
    public bool isLastLevel {
        get {
            return currentLevel == 5 && currentPack == maxPacks - 1;
        }
    }
    public void unlockLevel(int pack, int level) {
        // Unlocking this way also clears any stars stored for that level.
        persistentObject.starsLevels[pack * levelsPerPack + level] = 0;
        persistentObject.unlockLevels[pack * levelsPerPack + level] = true;
    }
    public void unlockAllLevels() {
        for (int i = 0; i < totalLevels; i++) {
            persistentObject.unlockLevels[i] = true;
        }
    }
}
