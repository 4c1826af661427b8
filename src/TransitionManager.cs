/*
 * Routes scene changes through one Transition object and ignores further requests until the
 * transition's completion callback unlocks it.
 */
using UnityEngine;

public class TransitionManager : CustomUnitySingletonPersistent<TransitionManager>
{
	public Transition transition;

	internal bool isLocked;

	protected override void Start ()
	{
        transition.gameObject.SetActive(false);
    }

	public void navigateToScene(string sceneName){
		if (!isLocked) {
			isLocked = true;
			transition.loadScene (sceneName, endTransition);
		}
	}

	void endTransition ()
	{
		isLocked = false;
	}
	
	public void nextScene(){
		// Passes the next build index, written as digits, as the scene name; on the last scene
		// nothing happens.
		if(Application.loadedLevel + 1 < Application.levelCount)
			navigateToScene((Application.loadedLevel + 1).ToString());
	}
	
	public void forceEndTransition (){
		if(isLocked)
			transition.forceEnd();
	}
}
