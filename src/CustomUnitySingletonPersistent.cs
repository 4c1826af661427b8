/*
 * Keeps the first T to Awake as the instance and keeps its root object across scene loads with
 * DontDestroyOnLoad. Later copies have their game objects destroyed, and outside play mode
 * Instance searches the scene.
 */
using UnityEngine;

public abstract class CustomUnitySingletonPersistent<T> : MonoBehaviour where T : Component {

	protected static T _instance;
	public static bool hasInstance;
	protected CustomUnitySingletonPersistent() { }
	public static T Instance {
		get { 
			if (!Application.isPlaying && !hasInstance) {
				return  FindObjectOfType<T>();
			}
			return _instance;
		}
	}

	protected void Awake() {
		if(!hasInstance){
			_instance = this as T;
			hasInstance = true;
			DontDestroyOnLoad (transform.root.gameObject);
			if (this.enabled)
				this.CustomAwake ();
		} else {
			DestroyImmediate (gameObject);
		}
	}

	protected virtual void CustomAwake(){
	}
	protected virtual void Start(){
	}
}
