// Stand-in for the UI's ScrollRect: a drag moves the content (its anchoredPosition) by the pointer's
// travel in the view's space, on the allowed axes, and it stays where the drag left it (no
// elasticity, inertia or clamping: ScrollSnap glides on its own). The normalized position is 0 with
// the content's left/bottom edge at the view's, 1 with its right/top edge at the view's.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
		RectTransform m_Content;
		bool m_Horizontal = true;
		bool m_Vertical = true;

		[NonSerialized] bool isDragging;
		[NonSerialized] Vector2 pointerStart, contentStart;
		[NonSerialized] Vector2 viewMin, viewMax, contentMin, contentMax;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

		RectTransform viewRect { get { return (RectTransform)transform; } }

		public float horizontalNormalizedPosition { set { SetNormalized(value, 0); } }

		public float verticalNormalizedPosition { set { SetNormalized(value, 1); } }

		void SetNormalized (float value, int axis) {
			if (m_Content == null) return;
			UpdateBounds();
			float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
			float wantedMin = viewMin[axis] - value * hidden;
			Vector3 local = m_Content.localPosition;
			float moved = local[axis] + wantedMin - contentMin[axis];
			if (Math.Abs(local[axis] - moved) > 0.01f) {
				local[axis] = moved;
				m_Content.localPosition = local;
			}
		}

		// The view's rectangle and the content's bounds, both in the view's own space.
		void UpdateBounds () {
			RectTransform view = viewRect;
			Rect r = view.rect;
			viewMin = r.min;
			viewMax = r.max;
			if (m_Content == null) {
				contentMin = contentMax = Vector2.zero;
				return;
			}
			contentMin = new Vector2(float.MaxValue, float.MaxValue);
			contentMax = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector3 corner in m_Content.WorldCorners()) {
				Vector2 p = view.InverseTransformPoint(corner);
				contentMin = Vector2.Min(contentMin, p);
				contentMax = Vector2.Max(contentMax, p);
			}
		}

		void SetContentPosition (Vector2 position) {
			Vector2 now = m_Content.anchoredPosition;
			if (!m_Horizontal) position.x = now.x;
			if (!m_Vertical) position.y = now.y;
			if (position.x != now.x || position.y != now.y) m_Content.anchoredPosition = position;
		}

		public virtual void OnBeginDrag (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
			pointerStart = viewRect.ScreenToLocal(eventData.position);
			contentStart = m_Content.anchoredPosition;
			isDragging = true;
		}

		public virtual void OnDrag (PointerEventData eventData) {
			if (!isDragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
			SetContentPosition(contentStart + (viewRect.ScreenToLocal(eventData.position) - pointerStart));
		}

		public virtual void OnEndDrag (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			isDragging = false;
		}
	}
}
