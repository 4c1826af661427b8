/*
 * Keeps a toggle in step with the sound manager's music flag by reading the flag on enable and
 * writing the toggle's state back on every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicToggle : MonoBehaviour
{
    public Toggle musicToggle;

    private void OnEnable()
    {
        musicToggle.isOn = CustomUnitySingletonPersistent<SoundManager>.Instance.musicEnabled;
        musicToggle.onValueChanged.RemoveListener(updateMusic);
        musicToggle.onValueChanged.AddListener(updateMusic);
    }

    public void updateMusic(bool newValue)
    {
        CustomUnitySingletonPersistent<SoundManager>.Instance.musicEnabled = musicToggle.isOn;
    }
}
