/*
 * A button holding an icon, texts and item objects, of which the setter shows only one.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleContainerButton : BaseUIButtonScript {
	
	public Image icon;
	public Text title,text1;
	public GameObject[] items;
	
	private int _activeItemIndex = 0;
	public int activeItemIndex {
		get{return _activeItemIndex;}
		// Values past the end fall back to the last item; a negative value hides all items.
		set{_activeItemIndex = Mathf.Min(value, items.Length - 1);
			for (int i = 0; i < items.Length; i++) {
				if(items[i] != null) items[i].SetActive(i == _activeItemIndex);
			}
		}
	}
}
