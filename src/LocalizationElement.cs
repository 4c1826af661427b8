/*
 * Sets this object's Text to the localized string for key, wrapped in prefix and sufix. The text
 * updates once local data is available and again whenever prefix or sufix is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationElement : MonoBehaviour {
	public string key;
	public bool uppercase=false;

	[SerializeField]
	private string mPrefix = " ";
	/// <summary>
	/// A null or empty prefix gives an empty string; the serialized default is a single space, and
	/// sufix behaves the same way.
	/// </summary>
	public string prefix { get { return string.IsNullOrEmpty(mPrefix) ? string.Empty : mPrefix; }set{ mPrefix=value; updateKey();}}
	[SerializeField]
	private string mSufix = " ";
	public string sufix { get { return string.IsNullOrEmpty(mSufix) ? string.Empty : mSufix; }set{ mSufix=value; updateKey();}}

	void OnEnable()
	{
		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData (updateKey);
	}

	void Start () {
	
	}

	public void updateKey()
	{
		// Does nothing if the component is destroyed, inactive, or has no Text, so a late data
		// callback or a setter call on a hidden object changes nothing.
		if(this != null && gameObject != null && isActiveAndEnabled && GetComponent<Text>()!=null) 
		{
			GetComponent<Text>().text=prefix+CustomUnitySingletonPersistent<LocalDataManager>.Instance.localizedText(key,uppercase)+sufix;
		}
	}
}
