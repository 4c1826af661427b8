/*
 * Selects among gameObjects with a nullable index that is passed to Utils.SetActive each time it
 * is set. currentObject returns the indexed object, or null when the index is null or negative.
 */
using UnityEngine;

public class GameObjectGroup : MonoBehaviour {

	public GameObject[] gameObjects;

	private int? _index;
	public int? index{
		get{
			return _index;
		}
		set{
			_index=value;
			Utils.SetActive(gameObjects, true, _index);
		}
	}
	public GameObject currentObject
	{
		get
		{
			return _index!=null && _index>=0?gameObjects[(int)_index]:null;
		}
	}

	[SerializeField]
	private int startIndex=-1;

	void Awake() {
		// Only an in-range startIndex is applied; the default of -1 leaves the objects untouched.
		if(startIndex>=0 && startIndex<gameObjects.Length)
			index=startIndex;
	}
}
