/*
 * A two-state switch: true shows activeObjects and hides disabledObjects through
 * Utils.setVisibleTween, and false does the reverse.
 */
using UnityEngine;

public class CustomToggleElements : MonoBehaviour {
	public GameObject[] activeObjects;
	public GameObject[] disabledObjects;

	[SerializeField]
	public bool startValue = true;
	private bool isValueAlreadySet;
	private bool _value = false;
	public bool value {
		get {
			return _value;
		}
		set {
			isValueAlreadySet = true;

			_value = value;
			foreach(GameObject g in activeObjects)
				Utils.setVisibleTween(g, _value);
			foreach(GameObject g in disabledObjects)
				Utils.setVisibleTween(g, !_value);
		}
	}

	void Awake()
	{
		// Applies startValue only if value was not assigned before Awake, so an earlier assignment
		// wins.
		if(!isValueAlreadySet) value = startValue;
	}
}
