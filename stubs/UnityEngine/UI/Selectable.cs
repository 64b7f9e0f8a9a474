// Stand-in for UnityEngine.UI.Selectable, Button and Toggle (Unity engine): state only, no transitions drawn.
// IsInteractable() = interactable; a Button's click invokes onClick when active and interactable; a Toggle's
// click flips isOn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
		IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		private bool m_interactable = true;

		private Graphic m_targetGraphic;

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

		public virtual bool IsInteractable()
		{
			return m_interactable;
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
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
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
		private bool m_isOn;

		public bool isOn
		{
			get { return m_isOn; }
			set { m_isOn = value; }
		}

		public void SetIsOnWithoutNotify(bool value)
		{
			m_isOn = value;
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
}
