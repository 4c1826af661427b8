// Stand-in for the audio toolkit's SingletonMonoBehaviour<T> and AudioController.
// SingletonMonoBehaviour<T>: the instance is the live component of type T found in the scene (kept
// once found); DoesInstanceExist tells whether there is one. It creates none.
// AudioController: a component (the scene must hold one) that plays nothing. It keeps, by audio id,
// what is playing (Play adds, Stop removes at once whatever the fade length, PlayMusic replaces the
// current music track); category volumes it ignores. With no AudioController in the scene the
// static calls do nothing and IsPlaying answers false. No clips, fades, pools or playlists.
using System.Collections.Generic;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T> {
	static T instance;

	public static T Instance {
		get {
			if (instance == null) instance = FindObjectOfType<T>();
			return instance;
		}
	}

	public static bool DoesInstanceExist () {
		return Instance != null;
	}
}

public class AudioController : SingletonMonoBehaviour<AudioController> {
	readonly HashSet<string> playing = new HashSet<string>();
	string currentMusic;

	public static void Play (string audioID) {
		AudioController ac = Instance;
		if (ac != null) ac.playing.Add(audioID);
	}

	public static void PlayMusic (string audioID) {
		AudioController ac = Instance;
		if (ac == null) return;
		if (ac.currentMusic != null) ac.playing.Remove(ac.currentMusic);
		ac.currentMusic = audioID;
		ac.playing.Add(audioID);
	}

	public static void Stop (string audioID, float fadeOutLength) {
		AudioController ac = Instance;
		if (ac == null) return;
		ac.playing.Remove(audioID);
		if (ac.currentMusic == audioID) ac.currentMusic = null;
	}

	public static bool IsPlaying (string audioID) {
		AudioController ac = Instance;
		return ac != null && ac.playing.Contains(audioID);
	}

	public static void SetCategoryVolume (string name, float volume) { }
}
