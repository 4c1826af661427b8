/*
 * A component with an empty Start; it holds no state and has no behavior.
 */
using UnityEngine;

public class LogoButton : MonoBehaviour {

	void Start () {
		
	}
}
