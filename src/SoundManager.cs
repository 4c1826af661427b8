/*
 * Keeps the audio controller's Music and Sound category volumes in step with the volumes saved on
 * BaseDataManager's persistent object. Start applies the saved volumes and starts the ambient
 * track, the volume properties update the saved value and the controller together, and the enabled
 * flags map on or off to full or zero volume. Pausing mutes both categories without touching the
 * saved values, so restoreMusic can put them back.
 */
using UnityEngine;

public class SoundManager : CustomUnitySingletonPersistent<SoundManager>
{
	const string startMusicName = "AmbianceMusic1";
	
	const string musicCategoryName = "Music";
	const string soundCategoryName = "Sound";

	internal bool isPaused;

    public void pauseAllMusic(){
        isPaused = true;
        // Only the controller is set to 0; the saved volumes stay as they were, which restoreMusic
        // relies on.
        AudioController.SetCategoryVolume(musicCategoryName, 0);
        AudioController.SetCategoryVolume(soundCategoryName, 0);
    }

    public void restoreMusic(){
        // Without a prior pause this does nothing, so a second call after restoring changes
        // nothing.
        if(isPaused){
            isPaused = false;
            AudioController.SetCategoryVolume(musicCategoryName, BaseDataManager.Instance.persistentObject.musicVolume);
            AudioController.SetCategoryVolume(soundCategoryName, BaseDataManager.Instance.persistentObject.soundVolume);
        }
    }

    public float musicVolume{
        get{
            return BaseDataManager.Instance.persistentObject.musicVolume;
        }
        set{
            BaseDataManager.Instance.persistentObject.musicVolume = value;
            AudioController.SetCategoryVolume(musicCategoryName, value);
            
            // Setting the volume also starts the ambient track if it is not playing; isPaused is
            // not cleared here.
            if(!AudioController.IsPlaying(startMusicName))
                AudioController.PlayMusic(startMusicName);
        }
    }

    public float soundVolume{
        get{
            return BaseDataManager.Instance.persistentObject.soundVolume;
        }
        set{
            BaseDataManager.Instance.persistentObject.soundVolume = value;
            AudioController.SetCategoryVolume(soundCategoryName, value);
        }
    }

    public bool musicEnabled{
        get{
            // Any saved volume above 0.1 counts as on: 0.05 reads as disabled, 0.5 as enabled.
            return BaseDataManager.Instance.persistentObject.musicVolume > 0.1f;
        }
        set{
            musicVolume = value ? 1 : 0;
        }
    }

    public bool soundEnabled{
        get{
            return BaseDataManager.Instance.persistentObject.soundVolume > 0.1f;
        }
        set{
            soundVolume = value ? 1 : 0;
        }
    }
	
	protected override void Start () {
		AudioController.SetCategoryVolume(musicCategoryName, BaseDataManager.Instance.persistentObject.musicVolume);
        AudioController.SetCategoryVolume(soundCategoryName, BaseDataManager.Instance.persistentObject.soundVolume);

		AudioController.PlayMusic(startMusicName);
	}
	
	public void restartMusic(){
		AudioController.PlayMusic(startMusicName);
	}
}
