/// <summary>
/// Holds one instance of T, created by new T() when the type initializes; hasInstance starts true.
/// </summary>
public abstract class CustomSimpleSingleton<T> where T:class,new() {
	
	protected CustomSimpleSingleton () {}

	protected static readonly T _instance = new T();
	public static bool hasInstance = true;
	public static T Instance {
		get { 
			return _instance;
		}
	}
}
