/*
 * Plays the named clip on click if an AudioController instance exists, otherwise does nothing.
 */
using UnityEngine;

// Play sound on button click.
public class ButtonSound : BaseUIButtonScript {
	public string audioClip = "Click";

	protected override void OnClick() {
		base.OnClick();
		if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist()) {
			AudioController.Play(audioClip);
		}
	}
}
