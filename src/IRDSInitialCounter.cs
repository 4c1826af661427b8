/*
 * Shows or hides a GUIText countdown label and sizes its font to the screen. Start uses
 * initialCounter to choose between enabling and resizing the label or disabling it. The other
 * methods fetch the GUIText on first use, so they also work before Start or outside play mode.
 */
using UnityEngine;

public class IRDSInitialCounter : MonoBehaviour {

	public int initialCounterFontSize;
	public Color initialCounterColor;

	private float proportionalSize;

	public bool initialCounter;

	private GUIText myGuiText;

	void Start ()
	{
		myGuiText = GetComponent<GUIText>();

		if(initialCounter)
		{
			activateGUI();
			
			// Takes the smaller screen side in thousandths: at 1920x1080 this is 1.08, so a font
			// size of 40 becomes floor(43.2) = 43.
			proportionalSize = Mathf.Min(Screen.width/1000f, Screen.height/1000f);
			
			applyModifications();
		}else
		{
			deactivateGUI();
		}
	}

	public void applyModifications()
	{
		applyModifications(Vector2.zero);
	}
	
	public void applyModifications(Vector2 sceneScreen)
	{
		if(!myGuiText)
		{
			myGuiText = GetComponent<GUIText>();
		}
		
		if(!Application.isPlaying)
		{
			proportionalSize = Mathf.Min(sceneScreen.x/1000f, sceneScreen.y/1000f);
		}else
		{
			myGuiText.material.color = initialCounterColor;
		}
		
		
		myGuiText.fontSize = Mathf.FloorToInt( initialCounterFontSize*proportionalSize);
	}
	
	public void activateGUI()
	{
		if(!myGuiText)
		{
			myGuiText = GetComponent<GUIText>();
		}
		
		myGuiText.enabled = true;
	}
	
	public void deactivateGUI()
	{
		if(!myGuiText)
		{
			myGuiText = GetComponent<GUIText>();
		}
		
		myGuiText.enabled = false;
		
		if(!initialCounter && Application.isPlaying)
		{
			gameObject.SetActive(false);
		}
	}
}
