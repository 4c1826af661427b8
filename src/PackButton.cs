/*
 * Fills in a pack button with a one-based title, shows either the locked or the free decorations,
 * and wires a click that reports the pack's zero-based index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PackButton : MonoBehaviour
{
    public Text title;

    public GameObject[] locked;

    public GameObject[] free;

    public void setButton(int index, bool isFree, Action<int> clickAction)
    {
        title.text = (index + 1).ToString();
        Utils.SetActive(locked, !isFree, null);
        Utils.SetActive(free, isFree, null);

        Button button = GetComponent<Button>();
        // Old listeners are removed first, so rebinding the same button each time the chooser
        // opens leaves only one handler.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => clickAction(index));
    }
}
