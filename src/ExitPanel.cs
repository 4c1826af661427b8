/*
 * A panel whose exitClick handler quits the application.
 */
using UnityEngine;

public class ExitPanel : MonoBehaviour {

	private void OnEnable()
	{
	}

	public void exitClick()
	{
		Application.Quit();
	}
}
