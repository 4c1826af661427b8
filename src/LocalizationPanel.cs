/*
 * Builds the language list once local data has loaded. Each language key gets one table element
 * showing its flag and LanguageName, toggled on if it is the current language, and clicking an
 * element stores that language as currentLanguage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationPanel : MonoBehaviour {

	public UIDynamicTable table;

	void Start () {

		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData(()=>{

			string[] languages = new string[CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.localizationStrings.Keys.Count];
			// The keys are copied into an array so that each click handler can look up its
			// language by position.
			CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.localizationStrings.Keys.CopyTo(languages, 0);

			table.number = languages.Length;
			for(int i=0;i<table.number;i++)
			{
				table.elementsList[i].GetComponent<SimpleContainerButton>().icon.sprite=CustomUnitySingleton<UserInterface>.Instance.flagSprites[languages[i]];
				table.elementsList[i].GetComponent<SimpleContainerButton>().title.text=CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.localizationStrings[languages[i]]["LanguageName"];
				table.elementsList[i].GetComponent<Toggle>().isOn=languages[i]==DataManager.Instance.persistentObject.currentLanguage;

				if(languages[i]==DataManager.Instance.persistentObject.currentLanguage){
					// Scrolls toward the current language, where 1 is the top; for example, index
					// 2 of 10 gives 0.8.
					table.GetComponentInParent<ScrollRect>().verticalNormalizedPosition=1f-((float)i/table.number);
				}

				// A copy made in each iteration, because a lambda that captured i itself would see
				// the loop's final value.
				int index = i;
				table.elementsList[i].GetComponent<BaseUIButtonScript>().onClickAction = (GameObject arg0) => {
					DataManager.Instance.persistentObject.currentLanguage=languages[index];
				};
			}

		});
	}
}
