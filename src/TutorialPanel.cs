/*
 * On start, for three listed cobrands it hides the first more-games object and shows the optional
 * second one; for any other cobrand it hides only the second. clickExit just deactivates the
 * panel.
 */
using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
    public GameObject moreGamesObject;

    public GameObject moreGamesObject2;

    private void Start()
    {
        WebManager.Cobrands cobrand = CustomUnitySingletonPersistent<WebManager>.Instance.cobrand;
        bool hideMoreGames = cobrand == WebManager.Cobrands.fog
                             || cobrand == WebManager.Cobrands.myPlayYard
                             || cobrand == WebManager.Cobrands.y8;

        if (hideMoreGames)
        {
            moreGamesObject.SetActive(false);
            if (moreGamesObject2 != null)
            {
                moreGamesObject2.SetActive(true);
            }
        }
        else if (moreGamesObject2 != null)
        {
            moreGamesObject2.SetActive(false);
        }
    }

    public void clickExit()
    {
        gameObject.SetActive(false);
    }
}
