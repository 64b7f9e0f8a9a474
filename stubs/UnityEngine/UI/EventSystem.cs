// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine) with a plain built-in pointer input module:
// each frame the current EventSystem reads the first touch (else the left mouse button) from Input, raycasts the
// UI (see UIRaycast) and sends enter/exit, down, up and click to the handlers on the hit object or its parents, as
// Unity's standalone input module does (no drag, scroll or keyboard navigation). RaycastAll answers which UI
// objects lie under a screen point. When the scene holds no EventSystem, `current` makes a persistent one.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_systems = new List<EventSystem>();

		private static EventSystem s_current;

		private GameObject m_currentSelected;

		private bool m_selecting;

		private PointerEventData m_pointer;

		private bool m_pointerWasDown;

		private bool m_pointerWasTouch;

		// The current EventSystem if the scene holds one, without making one.
		internal static EventSystem existing
		{
			get
			{
				if (s_current != null && s_current.isActiveAndEnabled)
				{
					return s_current;
				}
				s_current = null;
				s_systems.RemoveAll(s => s == null);
				foreach (EventSystem s in s_systems)
				{
					if (s.isActiveAndEnabled)
					{
						s_current = s;
						return s;
					}
				}
				return null;
			}
		}

		public static EventSystem current
		{
			get
			{
				if (existing != null)
				{
					return s_current;
				}
				GameObject go = new GameObject("EventSystem");
				s_current = go.AddComponent<EventSystem>();
				Object.DontDestroyOnLoad(go);
				return s_current;
			}
			set { s_current = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_currentSelected; }
		}

		public bool alreadySelecting
		{
			get { return m_selecting; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_systems.Contains(this))
			{
				s_systems.Add(this);
			}
		}

		protected override void OnDisable()
		{
			s_systems.Remove(this);
			if (s_current == this)
			{
				s_current = null;
			}
			base.OnDisable();
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_selecting)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			m_selecting = true;
			try
			{
				if (selected == m_currentSelected)
				{
					return;
				}
				if (m_currentSelected != null)
				{
					UIEvents.Execute<IDeselectHandler>(m_currentSelected, h => h.OnDeselect(pointer));
				}
				m_currentSelected = selected;
				if (m_currentSelected != null)
				{
					UIEvents.Execute<ISelectHandler>(m_currentSelected, h => h.OnSelect(pointer));
				}
			}
			finally
			{
				m_selecting = false;
			}
		}

		// Every UI object under eventData.position, topmost first (see UIRaycast for what counts as a hit).
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			if (raycastResults == null)
			{
				throw new ArgumentNullException(nameof(raycastResults));
			}
			raycastResults.Clear();
			if (eventData == null)
			{
				return;
			}
			UnityEngine.UI.UIRaycast.Raycast(eventData.position, raycastResults);
		}

		protected virtual void Update()
		{
			if (existing != this)
			{
				return;
			}
			ProcessPointer();
		}

		// The built-in input module: one pointer, the first touch or else the left mouse button.
		private void ProcessPointer()
		{
			bool isTouch = false;
			bool down = false;
			bool tapInOneFrame = false;
			int pointerId = -1;
			Vector2 position;
			if (Input.touchCount > 0)
			{
				Touch t = Input.GetTouch(0);
				isTouch = true;
				pointerId = t.fingerId;
				position = t.position;
				down = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
				// A touch that began and ended between two frames is a press and a release now.
				tapInOneFrame = !down && !m_pointerWasDown;
			}
			else
			{
				position = Input.mousePosition;
				down = Input.GetMouseButton(0);
				if (m_pointerWasDown && m_pointerWasTouch && m_pointer != null)
				{
					// The finger was lifted without an Ended phase: release where it last was.
					isTouch = true;
					position = m_pointer.position;
					pointerId = m_pointer.pointerId;
				}
			}
			if (m_pointer == null)
			{
				m_pointer = new PointerEventData(this);
			}
			PointerEventData data = m_pointer;
			data.delta = m_pointerWasDown || !isTouch ? position - data.position : Vector2.zero;
			data.position = position;
			data.pointerId = pointerId;
			data.button = PointerEventData.InputButton.Left;
			bool pressed = (down && !m_pointerWasDown) || tapInOneFrame;
			bool released = (!down && m_pointerWasDown) || tapInOneFrame;
			m_pointerWasDown = down;
			m_pointerWasTouch = isTouch;
			if (!pressed && !released && ((isTouch && !down) || data.delta == Vector2.zero))
			{
				// Nothing new: no touch, or a pointer that is held or hovering without moving.
				return;
			}

			List<RaycastResult> hits = new List<RaycastResult>();
			RaycastAll(data, hits);
			RaycastResult top = hits.Count > 0 ? hits[0] : new RaycastResult();
			data.pointerCurrentRaycast = top;
			GameObject over = top.gameObject;

			if (pressed)
			{
				data.eligibleForClick = true;
				data.delta = Vector2.zero;
				data.pressPosition = position;
				data.pointerPressRaycast = top;
				UpdateEnterExit(data, over);
				GameObject selectTarget = UIEvents.GetEventHandler<ISelectHandler>(over);
				if (selectTarget != m_currentSelected)
				{
					SetSelectedGameObject(null, data);
				}
				GameObject pressTarget = UIEvents.ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(data));
				if (pressTarget == null)
				{
					pressTarget = UIEvents.GetEventHandler<IPointerClickHandler>(over);
				}
				float now = Time.unscaledTime;
				if (pressTarget != null && pressTarget == data.lastPress && now - data.clickTime < 0.3f)
				{
					data.clickCount++;
				}
				else
				{
					data.clickCount = 1;
				}
				data.clickTime = now;
				data.pointerPress = pressTarget;
				data.rawPointerPress = over;
			}
			if (released)
			{
				if (data.pointerPress != null)
				{
					UIEvents.Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
				}
				GameObject clickTarget = UIEvents.GetEventHandler<IPointerClickHandler>(over);
				if (data.pointerPress != null && data.pointerPress == clickTarget && data.eligibleForClick)
				{
					UIEvents.Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
				}
				data.eligibleForClick = false;
				data.pointerPress = null;
				data.rawPointerPress = null;
				UpdateEnterExit(data, isTouch ? null : over);
			}
			if (!pressed && !released)
			{
				UpdateEnterExit(data, over);
			}
		}

		// Sends exit to the objects the pointer left and enter to those it entered, up to their common parent.
		private static void UpdateEnterExit(PointerEventData data, GameObject newEnter)
		{
			GameObject oldEnter = data.pointerEnter;
			if (oldEnter == newEnter)
			{
				return;
			}
			Transform common = null;
			if (oldEnter != null && newEnter != null)
			{
				for (Transform t = oldEnter.transform; t != null && common == null; t = t.parent)
				{
					for (Transform u = newEnter.transform; u != null; u = u.parent)
					{
						if (t == u)
						{
							common = t;
							break;
						}
					}
				}
			}
			if (oldEnter != null)
			{
				for (Transform t = oldEnter.transform; t != null && t != common; t = t.parent)
				{
					UIEvents.Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
				}
			}
			data.pointerEnter = newEnter;
			if (newEnter != null)
			{
				for (Transform t = newEnter.transform; t != null && t != common; t = t.parent)
				{
					UIEvents.Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
				}
			}
		}
	}

	// Sends an event to the handlers on an object, as Unity's ExecuteEvents does: only to enabled Behaviours on
	// active objects; a handler's exception is logged and the others still run.
	internal static class UIEvents
	{
		internal static bool Execute<T>(GameObject target, Action<T> functor) where T : class, IEventSystemHandler
		{
			List<T> handlers = Handlers<T>(target);
			foreach (T h in handlers)
			{
				try
				{
					functor(h);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		internal static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> functor) where T : class, IEventSystemHandler
		{
			GameObject target = GetEventHandler<T>(root);
			if (target != null)
			{
				Execute(target, functor);
			}
			return target;
		}

		internal static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
		{
			for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
			{
				if (Handlers<T>(t.gameObject).Count > 0)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		private static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
		{
			List<T> list = new List<T>();
			if (go == null || !go.activeInHierarchy)
			{
				return list;
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				T h = c as T;
				if (h == null || c == null)
				{
					continue;
				}
				Behaviour b = c as Behaviour;
				if (b != null && !b.isActiveAndEnabled)
				{
					continue;
				}
				list.Add(h);
			}
			return list;
		}
	}
}
