/*
 * Holds one ScriptableObject instance of T, made by CreateInstance when the type initializes;
 * hasInstance starts true.
 */
using UnityEngine;

public abstract class CustomSingleton<T> : ScriptableObject where T : ScriptableObject {

	protected CustomSingleton(){}

	protected static readonly T _instance = CreateInstance<T>();
	public static bool hasInstance = true;
	public static T Instance {
		get { 
			return _instance;
		}
	}
}
