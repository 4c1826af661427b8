/*
 * Destroys its own dialog object immediately when the cancel handler runs.
 */
using UnityEngine;

public class PurchaseFailed : MonoBehaviour
{
    public void clickCancel()
    {
        DestroyImmediate(gameObject);
    }
}
