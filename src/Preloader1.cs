/*
 * Plays the logo tween once the scene starts, then moves on from its callback.
 */
using UnityEngine;

public class Preloader1 : MonoBehaviour {

	public GameObject logo;

	// Use this for initialization
	void Start () {

		Utils.playTween (logo, true, a=>{

			// The tween's callback goes to GameScene through the shared TransitionManager
			// instance.
			CustomUnitySingletonPersistent<TransitionManager>.Instance.navigateToScene("GameScene");

		}, true, -1);

	}

}
