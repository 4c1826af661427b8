/*
 * Once local data is available, sizes the table to the number of thumbs, refreshes it, and then
 * binds each element's CrosspromotionPanelButton to its position.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosspromotionMoreGamesPanel : MonoBehaviour {

	public UIDynamicTable table;

	void Start () {
		CustomUnitySingletonPersistent<LocalDataManager>.Instance.getLocalData (()=>{

			table.number = CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count;

			// Refresh runs before the loop, which reads elementsList up to the thumb count.
			table.refresh();

			for(int i=0;i<CustomUnitySingletonPersistent<LocalDataManager>.Instance.localData.crossPromotion.thumbs.Count;i++)
			{
				table.elementsList[i].GetComponent<CrosspromotionPanelButton>().setButton(i);
			}
		});
	}
}
