/*
 * Plays audioID while the object is enabled and stops it, passing 0.4f, when disabled; an empty id
 * does nothing.
 */
using UnityEngine;

public class PlayMusicOnEnable : MonoBehaviour {
	public string audioID;
	void OnEnable()
	{
		if(!string.IsNullOrEmpty(audioID)) AudioController.Play(audioID);
	}

	void OnDisable()
	{
		if(!string.IsNullOrEmpty(audioID)) AudioController.Stop(audioID, 0.4f);
	}
}
