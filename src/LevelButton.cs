/*
 * Fills one level button of the current pack with its labels, lock state and stars, and makes its
 * click pass the level index back. Each frame, Update uses the stored index and ad availability to
 * show or hide the unlock button.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
	public Text title;
	public Text laps;
	public Text opponents;
	public Text difficulty;
	public GameObject locked;
	public UIDynamicTable stars;
	public GameObject unlockButton;
	public ImageArray minimapArray;

	internal int localIndex;

	public void setButton (int index, bool isFree, int starsNumber, Action<int> clickAction)
	{
		updateButton (index, isFree, starsNumber);
		GetComponent<Button> ().onClick.RemoveAllListeners ();
		GetComponent<Button> ().onClick.AddListener (() => {
			clickAction (index);
		});
	}

	public void updateButton (int index, bool isFree, int starsNumber)
	{
		localIndex = index;
		// Shows the index one-based with two digits, so index 4 reads "05".
		title.text = (index + 1).ToString ("00");
		opponents.text = 7.ToString ();
		// Packs other than 0, 1 or 2 leave the difficulty and laps text unchanged.
		switch (DataManager.Instance.currentPack) {
		case 0:
			difficulty.text = "Easy";
			laps.text = 2.ToString ();
			break;
		case 1:
			difficulty.text = "Medium";
			laps.text = 3.ToString ();
			break;
		case 2:
			difficulty.text = "Hard";
			laps.text = 3.ToString ();
			break;
		}
		minimapArray.index = index;

		locked.SetActive (!isFree);
		if (!isFree) {
			title.gameObject.SetActive (false);
			locked.SetActive (true);
		}
		if (isFree) {
			title.gameObject.SetActive (true);
			locked.SetActive (false);
		}
		// Turns on the first starsNumber toggles; with 2 stars and 3 elements, toggles 0 and 1 are
		// on and 2 is off.
		for (int i = 0; i < stars.elementsList.Count; i++) {
			stars.elementsList [i].GetComponent<CustomToggleElements> ().value = i < starsNumber;
		}
	}

	private void Update ()
	{
		if (PersistentLocalSingleton<GlobalAdManager>.Instance.hasVideo ("video")) {
            if (localIndex > 0)
            {
                // For a later level, the button shows only when the previous level is active and
                // this one is not.
                unlockButton.SetActive(PersistentLocalSingleton<GlobalAdManager>.Instance.hasVideo("video") && DataManager.Instance.isLevelActive(DataManager.Instance.currentPack, localIndex - 1) && (!DataManager.Instance.isLevelActive(DataManager.Instance.currentPack, localIndex)));
            }
            else if(localIndex == 0 && DataManager.Instance.currentPack > 0) {
                unlockButton.SetActive(PersistentLocalSingleton<GlobalAdManager>.Instance.hasVideo("video"));
            }
			
		} else {
			unlockButton.SetActive (false);
		}
	}

	private int RandomNo()
	{
		return UnityEngine.Random.Range(2,3);
	}
}
