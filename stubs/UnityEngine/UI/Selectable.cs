// Stand-in for UnityEngine.UI.Selectable, Button, Toggle and ToggleGroup (Unity engine): state only, no
// transitions drawn. IsInteractable() = interactable and no parent CanvasGroup denies interaction; a Button's
// click invokes onClick when active and interactable; setting Toggle.isOn fires onValueChanged when it changes
// and keeps its ToggleGroup to one toggle on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
		IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1,
			SpriteSwap = 2,
			Animation = 3
		}

		private bool m_interactable = true;

		private Graphic m_targetGraphic;

		private Transition m_transition = Transition.ColorTint;

		private bool m_pointerInside;

		private bool m_pointerDown;

		private bool m_hasSelection;

		public bool interactable
		{
			get { return m_interactable; }
			set
			{
				if (m_interactable == value)
				{
					return;
				}
				m_interactable = value;
				EventSystem system = EventSystem.existing;
				if (!m_interactable && system != null && system.currentSelectedGameObject == gameObject && !system.alreadySelecting)
				{
					system.SetSelectedGameObject(null);
				}
			}
		}

		// As a Selectable made in the editor, the target graphic defaults to the Graphic on the same object.
		public Graphic targetGraphic
		{
			get
			{
				if (m_targetGraphic == null && gameObject != null)
				{
					m_targetGraphic = GetComponent<Graphic>();
				}
				return m_targetGraphic;
			}
			set { m_targetGraphic = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { m_targetGraphic = value; }
		}

		public Transition transition
		{
			get { return m_transition; }
			set { m_transition = value; }
		}

		public virtual bool IsInteractable()
		{
			return m_interactable && CanvasGroup.Allows(gameObject, false);
		}

		protected bool IsPressed()
		{
			return IsActive() && m_pointerInside && m_pointerDown;
		}

		protected bool IsHighlighted()
		{
			return IsActive() && IsInteractable() && (m_pointerInside || m_hasSelection) && !m_pointerDown;
		}

		public virtual void Select()
		{
			EventSystem system = EventSystem.current;
			if (system == null || system.alreadySelecting)
			{
				return;
			}
			system.SetSelectedGameObject(gameObject);
		}

		protected override void OnDisable()
		{
			m_pointerInside = false;
			m_pointerDown = false;
			m_hasSelection = false;
			base.OnDisable();
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (IsInteractable())
			{
				EventSystem system = EventSystem.current;
				if (system != null && !system.alreadySelecting)
				{
					system.SetSelectedGameObject(gameObject, eventData);
				}
			}
			m_pointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_pointerDown = false;
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			m_pointerInside = true;
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			m_pointerInside = false;
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			m_hasSelection = true;
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			m_hasSelection = false;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_onClick; }
			set { m_onClick = value; }
		}

		private void Press()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			m_onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			Press();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public enum ToggleTransition
		{
			None = 0,
			Fade = 1
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool m_isOn;

		private ToggleGroup m_group;

		private Graphic m_graphic;

		private ToggleTransition m_toggleTransition = ToggleTransition.Fade;

		private ToggleEvent m_onValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		public Graphic graphic
		{
			get { return m_graphic; }
			set { m_graphic = value; }
		}

		public ToggleTransition toggleTransition
		{
			get { return m_toggleTransition; }
			set { m_toggleTransition = value; }
		}

		public ToggleGroup group
		{
			get { return m_group; }
			set
			{
				if (m_group != null)
				{
					m_group.UnregisterToggle(this);
				}
				m_group = value;
				if (m_group != null)
				{
					m_group.RegisterToggle(this);
					if (m_isOn && IsActive())
					{
						m_group.NotifyToggleOn(this);
					}
				}
			}
		}

		public bool isOn
		{
			get { return m_isOn; }
			set { Set(value, true); }
		}

		public void SetIsOnWithoutNotify(bool value)
		{
			Set(value, false);
		}

		private void Set(bool value, bool sendCallback)
		{
			if (m_isOn == value)
			{
				return;
			}
			if (!value && m_group != null && m_group.isActiveAndEnabled && IsActive() && !m_group.allowSwitchOff
				&& !m_group.AnyOtherToggleOn(this))
			{
				// The last toggle on in a group that may not be switched off stays on.
				return;
			}
			m_isOn = value;
			if (m_isOn && m_group != null && m_group.isActiveAndEnabled && IsActive())
			{
				m_group.NotifyToggleOn(this);
			}
			if (sendCallback)
			{
				m_onValueChanged.Invoke(m_isOn);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_group != null)
			{
				m_group.RegisterToggle(this);
				if (m_isOn)
				{
					m_group.NotifyToggleOn(this);
				}
			}
		}

		protected override void OnDisable()
		{
			if (m_group != null)
			{
				m_group.UnregisterToggle(this);
			}
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		private bool m_allowSwitchOff;

		private readonly List<Toggle> m_toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get { return m_allowSwitchOff; }
			set { m_allowSwitchOff = value; }
		}

		internal void RegisterToggle(Toggle toggle)
		{
			if (!m_toggles.Contains(toggle))
			{
				m_toggles.Add(toggle);
			}
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			m_toggles.Remove(toggle);
		}

		// Switches every other toggle of the group off (they fire their onValueChanged).
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in m_toggles.ToArray())
			{
				if (t != null && t != toggle && t.isOn)
				{
					t.isOn = false;
				}
			}
		}

		internal bool AnyOtherToggleOn(Toggle toggle)
		{
			foreach (Toggle t in m_toggles)
			{
				if (t != null && t != toggle && t.isOn)
				{
					return true;
				}
			}
			return false;
		}

		public bool AnyTogglesOn()
		{
			foreach (Toggle t in m_toggles)
			{
				if (t != null && t.isOn)
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			List<Toggle> on = new List<Toggle>();
			foreach (Toggle t in m_toggles)
			{
				if (t != null && t.isOn)
				{
					on.Add(t);
				}
			}
			return on;
		}

		public void SetAllTogglesOff()
		{
			bool old = m_allowSwitchOff;
			m_allowSwitchOff = true;
			try
			{
				foreach (Toggle t in m_toggles.ToArray())
				{
					if (t != null)
					{
						t.isOn = false;
					}
				}
			}
			finally
			{
				m_allowSwitchOff = old;
			}
		}
	}
}
