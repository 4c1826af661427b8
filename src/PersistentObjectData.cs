/// <summary>
/// Serializable save data for the player's settings and progress: car choice, steering setup,
/// per-level stars and unlocks, bought cars, upgrade levels and reward flags.
/// </summary>
[System.Serializable]
public class PersistentObjectData : PersistentObjectBaseData {
    public int lockedCars;
    public bool cameraType;
    public int currentCar;
    public int currentUpgrade;
    public bool gameFinished;
    public int steerPosition;
    public int steerType;
    public bool[] boughtCars = new bool[30];
    public bool showCompleteTutorial = true;
    /// <summary>
    /// Holds 19 entries, one more than the 18 levels, so that completing the last level can mark
    /// the next index.
    /// </summary>
    public int[] starsLevels = new int[19];
    public int[] globalUpgradeLevel = new int[20];
    public int maxUpgrades = 1;
    public float steerSensitivity = 0.5f;
    public bool[] unlockLevels = new bool[19];
    public bool[] crosspromotionRewards = new bool[30];
    public PersistentObjectData() {
    }
    /// <summary>
    /// Clears levels, stars, cars, upgrades and rewards and reselects car 0. lockedCars, the
    /// steering settings and gameFinished are kept.
    /// </summary>
    public void resetProgress() {
        unlockLevels = new bool[19];
        starsLevels = new int[19];
        boughtCars = new bool[30];
        globalUpgradeLevel = new int[20];
        crosspromotionRewards = new bool[30];
        currentCar = 0;
    }
    private void Test() {
    }
}
