// Stand-in for the UI's controls (UnityEngine.UI Selectable, Button, Toggle, ToggleGroup, Slider).
// A Selectable takes pointer down and up (and does nothing with them); a Button
// invokes onClick on a click, a Toggle flips isOn and invokes onValueChanged, both only while
// active and interactable; a Slider keeps its value within 0..1 and invokes onValueChanged when the
// value changes; dragging it sets the value from where the pointer lies across its rectangle.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler {
		bool m_Interactable = true;

		public bool interactable {
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public virtual bool IsInteractable () { return m_Interactable; }

		public virtual void OnPointerDown (PointerEventData eventData) { }

		public virtual void OnPointerUp (PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler {
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick {
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		public virtual void OnPointerClick (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler {
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_IsOn;
		ToggleGroup m_Group;

		public ToggleGroup group {
			get { return m_Group; }
			set {
				if (m_Group != null) m_Group.toggles.Remove(this);
				m_Group = value;
				if (m_Group != null && IsActive()) Join();
			}
		}

		public bool isOn {
			get { return m_IsOn; }
			set {
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))) {
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(m_IsOn);
			}
		}

		// Joining a group: an on toggle turns the group's others off.
		void Join () {
			if (!m_Group.toggles.Contains(this)) m_Group.toggles.Add(this);
			if (m_IsOn) m_Group.NotifyToggleOn(this);
		}

		protected override void OnEnable () {
			if (m_Group != null) Join();
		}

		protected override void OnDisable () {
			if (m_Group != null) m_Group.toggles.Remove(this);
		}

		public virtual void OnPointerClick (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour {
		[NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();
		bool m_AllowSwitchOff;

		public bool allowSwitchOff {
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		public bool AnyTogglesOn () { return toggles.Exists(t => t.isOn); }

		public void NotifyToggleOn (Toggle toggle) {
			foreach (Toggle t in toggles.ToArray()) if ((object)t != toggle) t.isOn = false;
		}
	}

	public class Slider : Selectable, IDragHandler {
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float m_Value;
		SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged {
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public virtual float value {
			get { return m_Value; }
			set { Set(value); }
		}

		public virtual void OnDrag (PointerEventData eventData) {
			if (!IsInteractable()) return;
			RectTransform rt = (RectTransform)transform;
			Rect r = rt.rect;
			if (r.width > 0f) value = (rt.InverseTransformPoint(eventData.position).x - r.xMin) / r.width;
		}

		void Set (float input) {
			float v = Mathf.Clamp01(input);
			if (v == m_Value) return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}
}
