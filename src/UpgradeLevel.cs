/// <summary>
/// Holds one car's model for each upgrade level, picked by the garage's currentUpgrade.
/// </summary>
public class UpgradeLevel : UnityEngine.MonoBehaviour {
    public UnityEngine.GameObject[] upgradeLevels;
    public UpgradeLevel() {
    }
}
