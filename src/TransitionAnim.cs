/*
 * Plays a screen transition. startTransition plays the background tween in, then shows and tweens
 * the title, and calls back 0.3 s later on unscaled time. endTransitionAnim tweens both out and
 * hides the title after 0.5 s. When the background tween finishes, it tells UserInterface the
 * transition has ended and deactivates itself.
 */
using UnityEngine;
using System;

public class TransitionAnim : MonoBehaviour {
	
	public GameObject backGameObject, titleGameObject;
	
	public void startTransition(Action callBack) {
		gameObject.setVisible(true);
		titleGameObject.SetActive(false);
		backGameObject.SetAlpha(0f);
		backGameObject.DisableTween();
		Utils.playTween(backGameObject, true, delegate(GameObject obj) {
			titleGameObject.SetActive (true);
			Utils.playTween(titleGameObject, true);
			CustomUnitySingletonPersistent<UnScaledTime>.Instance.setDelay(0.3f, () => {callBack();});
		});
	}
	
	
	public void endTransitionAnim() {
			Utils.playTween(titleGameObject, false);
			CustomUnitySingletonPersistent<UnScaledTime>.Instance.setDelay(0.5f, () => {titleGameObject.SetActive(false);});
			Utils.playTween(backGameObject, false, delegate(GameObject obj) {
				CustomUnitySingleton<UserInterface>.Instance.endTransition();			
				gameObject.SetActive(false);}, true, 0.7f);
	}
	
	/// <summary>
	/// Acts only while a transition is active; it skips the animation and ends the transition at
	/// once.
	/// </summary>
	public void forceEndTransition() {
		if (CustomUnitySingleton<UserInterface>.Instance.transitionActive) {
			titleGameObject.SetAlpha(0f);
			backGameObject.SetAlpha(0f);
			titleGameObject.DisableTween();
			backGameObject.DisableTween();
			gameObject.SetActive(false);
			CustomUnitySingleton<UserInterface>.Instance.endTransition();
		}
	}
}
