/*
 * Loads a scene behind a transition screen. First the background tween plays; then the title and
 * loading objects appear and the LoadScene coroutine starts, while a dots animation cycles the
 * loading label if one is set. LoadScene waits until the scene has loaded and LocalDataManager
 * reports its data as loaded. It then plays the tweens out in reverse order and finally runs the
 * end action.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class Transition : MonoBehaviour {
	
	public GameObject backGameObject, titleGameObject, loadGameObject;

	internal Text loadLabel;
	internal LoadingAnimation loadAnimation;

	private Action endAction;
	private string sceneName;
	private bool isFirstTransitionDone;
	private int dotIndex = 0;
	/// <summary>
	/// Kept so dotsStop can stop this exact coroutine instance.
	/// </summary>
	private IEnumerator dotsRoutine;

	public void loadScene(string pSceneName, Action pEndAction) {
		gameObject.SetActive(true);
		endAction = pEndAction;
		sceneName = pSceneName;
		Utils.playTween(backGameObject, true, delegate(GameObject obj) {
			isFirstTransitionDone = true;
			Utils.playTween(titleGameObject, true);
			Utils.playTween(loadGameObject, true);
			StartCoroutine(LoadScene());
		});

		if (loadLabel != null) {		
			dotsRoutine = dotsAnim();
			StartCoroutine(dotsRoutine);
		}
	}

	private IEnumerator LoadScene() {
		yield return new WaitForSeconds(0.5f);
		AsyncOperation async;
		int sceneIndex;
		// A numeric name is treated as a build index, so "2" loads scene 2.
		if(int.TryParse(sceneName, out sceneIndex)) {
			async = Application.LoadLevelAsync(sceneIndex);
		} else {
			async = Application.LoadLevelAsync(sceneName);
		}			

		while (!async.isDone || !isFirstTransitionDone){
			yield return null;
		} 
		while (!CustomUnitySingletonPersistent<LocalDataManager>.Instance.isDataLoaded) {
			yield return null;
		}

		if (loadLabel != null) {
			dotsStop();		
		}
		yield return new WaitForSeconds(0.1f);
		Utils.playTween(loadGameObject, false);
		Utils.playTween(titleGameObject, false, delegate(GameObject obj) {
			Utils.playTween(backGameObject, false, delegate(GameObject obj2) {
					gameObject.SetActive(false);
					if (endAction != null) {
						endAction();
					}
			});
		});
	}

	IEnumerator dotsAnim() {
		while (isActiveAndEnabled) {
			setLoadingText(dotIndex);	
			// Cycles through 0..3, adding up to three dots every 0.15 s.
			dotIndex = (dotIndex + 1) % 4;
			yield return new WaitForSeconds(0.15f);	
		}
	}
	
	private void setLoadingText(int index) {
		string dotsString = "    ";
		if (index == 1) {
			dotsString = "   .";
		} else if (index == 2) {
			dotsString = "  ..";
		} else if (index == 3) {
			dotsString = " ...";
		}
		loadLabel.text = "Loading" + dotsString;
	}
	
	private void dotsStop() {
		if (dotsRoutine != null) {
			StopCoroutine(dotsRoutine);
		}
		// Leaves the label showing three dots after stopping.
		setLoadingText (3);		
	}
	
	/// <summary>
	/// Hides everything at once without tweening and still runs the end action.
	/// </summary>
	public void forceEnd() {
		loadGameObject.SetAlpha(0f);
		loadGameObject.DisableTween();
		titleGameObject.SetAlpha(0f);
		titleGameObject.DisableTween();
		backGameObject.SetAlpha(0f);
		backGameObject.DisableTween();
		gameObject.SetActive(false);
		if (endAction != null) {
			endAction();
		}
	}
}
