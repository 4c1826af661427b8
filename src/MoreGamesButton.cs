/*
 * A more-games button that sends an analytics click with its zone name and index. Only on
 * non-mobile platforms does it then pass the zone name to WebManager.moreGamesClick.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoreGamesButton : BaseUIButtonScript {
	public enum mZones{
		preloader,
		logo,
		titleScreen,
		credits,
		help,
		settings,
		mapSelect,
		shop,
		garage,
		tutorial,
		game,
		pause,
		endScreen,
		failScreen,
		completeScreen
	};

	public mZones zone;
	public int index;
	/// <summary>
	/// The names are matched to mZones by position, so the two lists must keep the same order and
	/// length; for example, game maps to "InGame".
	/// </summary>
	private readonly string[] zones=new string[]{"Preloader","Logo","TitleScreen","Credits","Help","Settings","MapSelect","Shop","Garage","Tutorial","InGame","Pause","EndScreen","FailScreen","CompleteScreen"};

	protected override void OnClick()
	{
		base.OnClick();
		CustomUnitySingletonPersistent<AnalyticsManager>.Instance.SendEventHit("ClickMoreGamesButton", new Dictionary<string, object>() { {"Zone",zones[(int)zone]}, {"Index","_"+index}});

		if(GameManager.isMobilePlatform)
		{
		}
		else
		{
			CustomUnitySingletonPersistent<WebManager>.Instance.moreGamesClick(zones[(int)zone]);
		}
	}

}
