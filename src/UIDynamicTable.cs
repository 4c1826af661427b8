/*
 * Keeps a chosen number of copies of element as children, named element00, element01 and so on,
 * and also runs in edit mode. If element is already a child, it becomes the first entry itself;
 * otherwise a copy of it is made for the first entry. Changing number or calling refresh adds or
 * destroys copies at the end. In play mode inside a ScrollRect, the content is then moved to its
 * starting edge.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIDynamicTable : MonoBehaviour {
	
	[SerializeField]
	private int _number = 1;
	public int number {
		get {return _number;}
		set {
			if(value != _number) {
				_number = value;
				refresh ();
			}
		}
	}
	
	private const string NAME_PREFIX = "element";
	public GameObject element;
	
	[HideInInspector]
	public List<GameObject> elementsList = new List<GameObject>();
	
	public bool refreshOnAwake = false;
	
	private LayoutGroup layoutGroup;

	private bool isPrefab = false;
	
	GameObject firstElement = null;
	
	private void Awake() {
		if (refreshOnAwake) {
			refresh ();
		}
	}
	
	public void refresh() {
		layoutGroup = layoutGroup != null ? layoutGroup : GetComponent<LayoutGroup>();
		GameObject el;
		if (element == null || number == 0) {
			if (elementsList.Count > 0) {
				// Starts at 1 when element is itself a child, so that object is kept rather than
				// destroyed.
				for (int i = (isPrefab ? 0 : 1) ; i < elementsList.Count; i++) {
					DestroyImmediate(elementsList[i]);
				}
				elementsList = new List<GameObject>();
			}
			firstElement = null;
			return;
		} else if (firstElement != element) {
			firstElement = element;
			for (int i = (isPrefab ? 0 : 1) ; i < elementsList.Count; i++) {
				DestroyImmediate(elementsList[i]);
			}
			elementsList = new List<GameObject>();
			isPrefab = false;
			if(element.transform.parent != transform) {
				isPrefab = true;
				el = gameObject.AddChild(element);
				el.name = NAME_PREFIX + "00";
				elementsList.Add(el);
			} else {
				element.name = NAME_PREFIX + "00";
				elementsList.Add(element);
			}
		}
		if (elementsList.Count < number) {
			for(int i = elementsList.Count; i < number; i++) {
				el = gameObject.AddChild(element);
				// The index is written with two digits, so 7 becomes element07.
				el.name = NAME_PREFIX + i.ToString("00");
				elementsList.Add(el);
			}
		} else if (elementsList.Count > number) {
			for(int i = number; i < elementsList.Count; i++) {
				DestroyImmediate(elementsList[i]);
			}
			// Copies from index number onward are destroyed and then dropped: with 5 entries and
			// number 3, two are removed.
			elementsList.RemoveRange(number, elementsList.Count - number);
		}
		
		if(Application.isPlaying) {
			moveAtBeginning();
		}
		
	}
	
	
	private void moveAtBeginning () {
		if(GetComponentInParent<ScrollRect>() != null) {
			// Layout is forced first so sizeDelta reflects the new children before positioning.
			Canvas.ForceUpdateCanvases();
			if(GetComponent<HorizontalLayoutGroup>() != null) {	
				((RectTransform) transform).setLocalPositionX((((RectTransform) transform).sizeDelta.x - ((RectTransform) transform.parent).sizeDelta.x) / 2); 
			}
			if(GetComponent<VerticalLayoutGroup>() != null) {
				((RectTransform) transform).setLocalPositionY((-((RectTransform) transform).sizeDelta.y + ((RectTransform) transform.parent).sizeDelta.y) / 2); 
			}
		}
	}
}
