// Stand-in for the engine's UnityEngine.EventSystems: the base of the UI components
// (UIBehaviour), the pointer event data and the handler interfaces that UIHost delivers pointer
// and drag events through.

namespace UnityEngine.EventSystems {

	public abstract class UIBehaviour : MonoBehaviour {
		protected virtual void OnEnable () { }

		protected virtual void Start () { }

		protected virtual void OnDisable () { }

		public virtual bool IsActive () { return isActiveAndEnabled; }
	}

	public class PointerEventData {
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
	}

	public interface IEventSystemHandler { }

	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown (PointerEventData eventData); }

	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp (PointerEventData eventData); }

	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick (PointerEventData eventData); }

	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag (PointerEventData eventData); }

	public interface IDragHandler : IEventSystemHandler { void OnDrag (PointerEventData eventData); }

	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag (PointerEventData eventData); }
}
