/*
 * Prepares the title menu whenever it is enabled. It turns on the interface's audio listener and
 * makes the menu the base panel. If DataManager's defaultPanel is false it jumps straight to level
 * select; otherwise, outside the first session, it calls showownad on a persistent manager after
 * one second of unscaled time.
 */
using UnityEngine;

public class Titlescreen : MonoBehaviour
{
    public GameObject menuPanel;

    public GameObject levelSelect;

    private void OnEnable()
    {
        UserInterface userInterface = CustomUnitySingleton<UserInterface>.Instance;

        userInterface.audioListener.enabled = true;
        userInterface.setBasePanel(menuPanel);

        if (!DataManager.Instance.defaultPanel)
        {
            userInterface.goToPanel(levelSelect);
        }
        else if (!DataManager.Instance.persistentObject.isFirstSession)
        {
            CustomUnitySingletonPersistent<UnScaledTime>.Instance.setDelay(1f, () =>
            {
                CustomUnitySingletonPersistent<ZenmerexGamesManager>.Instance.showownad();
            });
        }

        userInterface.setPanelEnabled();
    }

    /// <summary>
    /// Marks every level unlocked and every car bought by writing into the persistent arrays in
    /// place.
    /// </summary>
    public void UnlockEverything()
    {
        bool[] unlockLevels = DataManager.Instance.persistentObject.unlockLevels;
        for (int levelIndex = 0; levelIndex < unlockLevels.Length; levelIndex++)
        {
            unlockLevels[levelIndex] = true;
        }

        bool[] boughtCars = DataManager.Instance.persistentObject.boughtCars;
        for (int carIndex = 0; carIndex < boughtCars.Length; carIndex++)
        {
            boughtCars[carIndex] = true;
        }
    }
}
