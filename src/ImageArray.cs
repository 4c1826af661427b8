/*
 * Shows one of the textures on this object's Image. Setting the index clamps it to the array
 * bounds and builds a sprite with a centered pivot from the whole texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageArray : MonoBehaviour {
	public int startIndex;
	public Texture2D[] textures;

	private int _index;
	public int index
	{
		get{
			return _index;
		}
		set{
			_index=Mathf.Clamp(value, 0, textures.Length-1);
			GetComponent<Image>().sprite = Sprite.Create(textures[_index], new Rect(0.0f, 0.0f, textures[_index].width, textures[_index].height), new Vector2(0.5f, 0.5f));
		}
	}
	
	void Awake() {
		// An out-of-range startIndex is clamped; for example, 9 with 4 textures shows the last
		// one.
		index = startIndex;
	}
}
