/*
 * Binds the settings panel to stored preferences. The music and sound toggles go to the sound
 * manager; the steering type and position toggle groups and the sensitivity slider go to
 * DataManager's persistent object. The language button shows the current flag and language name.
 * OnEnable copies the stored values into the controls before adding listeners, each handler writes
 * one value back, and steering changes also ask a GameController, if one exists, to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    public Toggle musicToggle;

    public Toggle soundToggle;

    public Toggle[] controlToggles;

    public Toggle[] positionToggles;

    public Slider sensitivityControl;

    public SimpleContainerButton languageButton;

    private void OnEnable()
    {
        SoundManager soundManager = CustomUnitySingletonPersistent<SoundManager>.Instance;

        musicToggle.isOn = soundManager.musicEnabled;
        musicToggle.onValueChanged.AddListener(updateMusic);

        soundToggle.isOn = soundManager.soundEnabled;
        soundToggle.onValueChanged.AddListener(updateSound);

        for (int controlIndex = 0; controlIndex < controlToggles.Length; controlIndex++)
        {
            // Only the toggle whose position equals the stored steerType starts on. The index is
            // copied into a local so that each lambda keeps its own value instead of the final
            // loop count.
            controlToggles[controlIndex].isOn = controlIndex == DataManager.Instance.persistentObject.steerType;
            int index = controlIndex;
            controlToggles[controlIndex].onValueChanged.AddListener(isOn => updateControlToggles(index));
        }

        for (int positionIndex = 0; positionIndex < positionToggles.Length; positionIndex++)
        {
            positionToggles[positionIndex].isOn = positionIndex == DataManager.Instance.persistentObject.steerPosition;
            int index = positionIndex;
            positionToggles[positionIndex].onValueChanged.AddListener(isOn => updatePositionToggles(index));
        }

        // The slider is optional; without one, the stored sensitivity is neither shown nor
        // changed.
        if (sensitivityControl != null)
        {
            sensitivityControl.value = DataManager.Instance.persistentObject.steerSensitivity;
            sensitivityControl.onValueChanged.AddListener(updateSensitivity);
        }

        // The stored currentLanguage indexes flagSprites directly, so it must lie within that
        // array's bounds.
        languageButton.icon.sprite = CustomUnitySingleton<UserInterface>.Instance.flagSprites[DataManager.Instance.persistentObject.currentLanguage];
        languageButton.title.text = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localizedText("LanguageName", false);
    }

    public void updateMusic(bool newValue)
    {
        CustomUnitySingletonPersistent<SoundManager>.Instance.musicEnabled = musicToggle.isOn;
    }

    public void updateSound(bool newValue)
    {
        CustomUnitySingletonPersistent<SoundManager>.Instance.soundEnabled = soundToggle.isOn;
    }

    public void resetProgress()
    {
        DataManager.Instance.resetProgress();
    }

    public void resetTransactions()
    {
    }

    public void updateControlToggles(int index)
    {
        // A toggle in the group also fires when it is switched off. Only the one turning on is
        // stored, so switching from option 0 to option 2 writes 2 once.
        if (!controlToggles[index].isOn)
        {
            return;
        }

        DataManager.Instance.persistentObject.steerType = index;
        // mUpdate is called only when a GameController instance exists; otherwise the new value is
        // just stored.
        if (CustomUnitySingleton<GameController>.hasInstance)
        {
            CustomUnitySingleton<GameController>.Instance.mUpdate();
        }
    }

    public void updatePositionToggles(int index)
    {
        if (!positionToggles[index].isOn)
        {
            return;
        }

        DataManager.Instance.persistentObject.steerPosition = index;
        if (CustomUnitySingleton<GameController>.hasInstance)
        {
            CustomUnitySingleton<GameController>.Instance.mUpdate();
        }
    }

    public void updateSensitivity(float value)
    {
        DataManager.Instance.persistentObject.steerSensitivity = value;
    }
}
