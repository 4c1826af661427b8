/*
 * Plays the logo tween, and from the tween's callback schedules TransitionManager.nextScene to run
 * two seconds later.
 */
using UnityEngine;

public class PreloaderSimpleTween : MonoBehaviour {
	public GameObject logo;

	void Start () {

		Utils.playTween(logo,true,(go)=>{
			Invoke("endAnimation",2);
		});
	}

	void endAnimation(){
		CustomUnitySingletonPersistent<TransitionManager>.Instance.nextScene();
	}
}
