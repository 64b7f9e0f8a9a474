// Stand-in for UnityEngine.EventSystems event data and handler interfaces (Unity engine): BaseEventData,
// PointerEventData, RaycastResult and the pointer/selection handler interfaces the stand-in EventSystem sends.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}

	public class BaseEventData
	{
		private readonly EventSystem m_eventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_eventSystem = eventSystem;
		}

		public GameObject selectedObject
		{
			get { return m_eventSystem == null ? null : m_eventSystem.currentSelectedGameObject; }
			set
			{
				if (m_eventSystem != null)
				{
					m_eventSystem.SetSelectedGameObject(value, this);
				}
			}
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
			pointerId = -1;
			position = Vector2.zero;
			delta = Vector2.zero;
			pressPosition = Vector2.zero;
			clickTime = 0f;
			clickCount = 0;
			scrollDelta = Vector2.zero;
			useDragThreshold = true;
			dragging = false;
			button = InputButton.Left;
		}

		public GameObject pointerEnter { get; set; }

		public GameObject lastPress { get; private set; }

		public GameObject rawPointerPress { get; set; }

		public RaycastResult pointerCurrentRaycast { get; set; }

		public RaycastResult pointerPressRaycast { get; set; }

		public bool eligibleForClick { get; set; }

		public int pointerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }

		public Vector2 pressPosition { get; set; }

		public float clickTime { get; set; }

		public int clickCount { get; set; }

		public Vector2 scrollDelta { get; set; }

		public bool useDragThreshold { get; set; }

		public bool dragging { get; set; }

		public InputButton button { get; set; }

		private GameObject m_pointerPress;

		public GameObject pointerPress
		{
			get { return m_pointerPress; }
			set
			{
				if (m_pointerPress == value)
				{
					return;
				}
				lastPress = m_pointerPress;
				m_pointerPress = value;
			}
		}

		public override string ToString()
		{
			return "<b>Position</b>: " + position + "\n<b>pointerEnter</b>: " + pointerEnter
				+ "\n<b>pointerPress</b>: " + pointerPress + "\n<b>pointerId</b>: " + pointerId;
		}
	}

	public struct RaycastResult
	{
		private GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
			set { m_gameObject = value; }
		}

		public int depth;

		public int sortingOrder;

		public bool isValid
		{
			get { return m_gameObject != null; }
		}

		public override string ToString()
		{
			return isValid ? "Name: " + m_gameObject + "\nsortingOrder: " + sortingOrder + "\ndepth: " + depth : "";
		}
	}
}
