/*
 * Tracks one scene component of type T. The first to Awake claims the static slot and runs
 * CustomAwake if enabled. Instance falls back to searching the scene when the slot is empty, and
 * OnDestroy clears it.
 */
using UnityEngine;

public abstract class CustomUnitySingleton<T> : MonoBehaviour where T : Component {

	protected static T _instance;
	public static bool hasInstance = false;
	protected CustomUnitySingleton(){}

	public static T Instance {
		get {
			T instance = _instance;
			if(instance == null){
				_instance = instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}
	private void Awake() {
		if(_instance == null){
			_instance = this as T;
			CustomUnitySingleton<T>.hasInstance = true;
			if(this.enabled) {
				this.CustomAwake ();
			}
		}
	}


	protected virtual void CustomAwake(){
	}
	protected virtual void Start(){
	}
	
	private void OnDestroy() {
		_instance = null;
		CustomUnitySingleton<T>.hasInstance = false;
	}
}
