// Stand-in for the social and in-app purchase plugin's SA_Singleton<T>: a persistent MonoBehaviour
// singleton. Instance is the live T in the scene if there is one, else a T created on first use on
// a new GameObject named after the type and kept across scene loads (DontDestroyOnLoad).
// It does not guard against duplicates or application quit.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T>();
				if (instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
