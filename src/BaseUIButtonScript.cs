/*
 * Base for click-driven buttons: a pointer click calls the overridable OnClick and then the
 * optional onClickAction. This happens only while the component is active and enabled and any
 * Button on the object is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BaseUIButtonScript : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerClickHandler {
    public System.Action<GameObject> onClickAction;

    protected virtual void OnClick(){}

    public virtual void OnPointerDown(PointerEventData eventData) {}

	public virtual void OnPointerUp(PointerEventData eventData) {}

	public virtual void OnPointerClick(PointerEventData eventData) {
        if (isActiveAndEnabled) {
            if (GetComponent<UnityEngine.UI.Button>() == null || GetComponent<UnityEngine.UI.Button>().interactable) {
                OnClick();
                if (onClickAction != null) {
                    onClickAction(this.gameObject);
                }
            }
        }
	}
}
