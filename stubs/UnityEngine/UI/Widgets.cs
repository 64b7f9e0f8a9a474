// Stand-in for UnityEngine.UI.Slider, Scrollbar, ScrollRect and InputField (Unity engine): state only, nothing is
// drawn or dragged; values are clamped as Unity clamps them and onValueChanged fires when a value changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private RectTransform m_fillRect;

		private RectTransform m_handleRect;

		private Direction m_direction = Direction.LeftToRight;

		private float m_minValue;

		private float m_maxValue = 1f;

		private bool m_wholeNumbers;

		private float m_value;

		private SliderEvent m_onValueChanged = new SliderEvent();

		public RectTransform fillRect
		{
			get { return m_fillRect; }
			set { m_fillRect = value; }
		}

		public RectTransform handleRect
		{
			get { return m_handleRect; }
			set { m_handleRect = value; }
		}

		public Direction direction
		{
			get { return m_direction; }
			set { m_direction = value; }
		}

		public float minValue
		{
			get { return m_minValue; }
			set
			{
				m_minValue = value;
				Set(m_value, true);
			}
		}

		public float maxValue
		{
			get { return m_maxValue; }
			set
			{
				m_maxValue = value;
				Set(m_value, true);
			}
		}

		public bool wholeNumbers
		{
			get { return m_wholeNumbers; }
			set
			{
				m_wholeNumbers = value;
				Set(m_value, true);
			}
		}

		public virtual float value
		{
			get { return m_wholeNumbers ? Mathf.Round(m_value) : m_value; }
			set { Set(value, true); }
		}

		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(m_minValue, m_maxValue))
				{
					return 0f;
				}
				return Mathf.InverseLerp(m_minValue, m_maxValue, value);
			}
			set { this.value = Mathf.Lerp(m_minValue, m_maxValue, value); }
		}

		public SliderEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_minValue, m_maxValue), Mathf.Max(m_minValue, m_maxValue));
			if (m_wholeNumbers)
			{
				v = Mathf.Round(v);
			}
			if (m_value == v)
			{
				return;
			}
			m_value = v;
			if (sendCallback)
			{
				m_onValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction
		{
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		private RectTransform m_handleRect;

		private Direction m_direction = Direction.LeftToRight;

		private float m_value;

		private float m_size = 0.2f;

		private int m_numberOfSteps;

		private ScrollEvent m_onValueChanged = new ScrollEvent();

		public RectTransform handleRect
		{
			get { return m_handleRect; }
			set { m_handleRect = value; }
		}

		public Direction direction
		{
			get { return m_direction; }
			set { m_direction = value; }
		}

		public float value
		{
			get
			{
				float v = m_value;
				if (m_numberOfSteps > 1)
				{
					v = Mathf.Round(v * (m_numberOfSteps - 1)) / (m_numberOfSteps - 1);
				}
				return v;
			}
			set { Set(value, true); }
		}

		public float size
		{
			get { return m_size; }
			set { m_size = Mathf.Clamp01(value); }
		}

		public int numberOfSteps
		{
			get { return m_numberOfSteps; }
			set { m_numberOfSteps = value; }
		}

		public ScrollEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private void Set(float input, bool sendCallback)
		{
			float old = value;
			m_value = Mathf.Clamp01(input);
			if (old == value)
			{
				return;
			}
			if (sendCallback)
			{
				m_onValueChanged.Invoke(value);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public enum MovementType
		{
			Unrestricted = 0,
			Elastic = 1,
			Clamped = 2
		}

		public enum ScrollbarVisibility
		{
			Permanent = 0,
			AutoHide = 1,
			AutoHideAndExpandViewport = 2
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		private RectTransform m_content;

		private RectTransform m_viewport;

		private bool m_horizontal = true;

		private bool m_vertical = true;

		private MovementType m_movementType = MovementType.Elastic;

		private float m_elasticity = 0.1f;

		private bool m_inertia = true;

		private float m_decelerationRate = 0.135f;

		private float m_scrollSensitivity = 1f;

		private Scrollbar m_horizontalScrollbar;

		private Scrollbar m_verticalScrollbar;

		private Vector2 m_velocity;

		private Vector2 m_normalizedPosition;

		private ScrollRectEvent m_onValueChanged = new ScrollRectEvent();

		public RectTransform content
		{
			get { return m_content; }
			set { m_content = value; }
		}

		public RectTransform viewport
		{
			get { return m_viewport; }
			set { m_viewport = value; }
		}

		public bool horizontal
		{
			get { return m_horizontal; }
			set { m_horizontal = value; }
		}

		public bool vertical
		{
			get { return m_vertical; }
			set { m_vertical = value; }
		}

		public MovementType movementType
		{
			get { return m_movementType; }
			set { m_movementType = value; }
		}

		public float elasticity
		{
			get { return m_elasticity; }
			set { m_elasticity = value; }
		}

		public bool inertia
		{
			get { return m_inertia; }
			set { m_inertia = value; }
		}

		public float decelerationRate
		{
			get { return m_decelerationRate; }
			set { m_decelerationRate = value; }
		}

		public float scrollSensitivity
		{
			get { return m_scrollSensitivity; }
			set { m_scrollSensitivity = value; }
		}

		public Scrollbar horizontalScrollbar
		{
			get { return m_horizontalScrollbar; }
			set { m_horizontalScrollbar = value; }
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_verticalScrollbar; }
			set { m_verticalScrollbar = value; }
		}

		public Vector2 velocity
		{
			get { return m_velocity; }
			set { m_velocity = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		// 0..1 per axis (0 = left / bottom); the content is not moved, the value is kept and reported.
		public Vector2 normalizedPosition
		{
			get { return m_normalizedPosition; }
			set { SetNormalizedPosition(value); }
		}

		public float horizontalNormalizedPosition
		{
			get { return m_normalizedPosition.x; }
			set { SetNormalizedPosition(new Vector2(value, m_normalizedPosition.y)); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_normalizedPosition.y; }
			set { SetNormalizedPosition(new Vector2(m_normalizedPosition.x, value)); }
		}

		public virtual void StopMovement()
		{
			m_velocity = Vector2.zero;
		}

		private void SetNormalizedPosition(Vector2 value)
		{
			if (m_movementType != MovementType.Unrestricted)
			{
				value = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
			}
			if (m_normalizedPosition.x == value.x && m_normalizedPosition.y == value.y)
			{
				return;
			}
			m_normalizedPosition = value;
			if (m_horizontalScrollbar != null)
			{
				m_horizontalScrollbar.SetValueWithoutNotify(value.x);
			}
			if (m_verticalScrollbar != null)
			{
				m_verticalScrollbar.SetValueWithoutNotify(value.y);
			}
			m_onValueChanged.Invoke(value);
		}
	}

	public class InputField : Selectable
	{
		public enum ContentType
		{
			Standard = 0,
			Autocorrected = 1,
			IntegerNumber = 2,
			DecimalNumber = 3,
			Alphanumeric = 4,
			Name = 5,
			EmailAddress = 6,
			Password = 7,
			Pin = 8,
			Custom = 9
		}

		public enum LineType
		{
			SingleLine = 0,
			MultiLineSubmit = 1,
			MultiLineNewline = 2
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private string m_text = "";

		private Text m_textComponent;

		private Graphic m_placeholder;

		private int m_characterLimit;

		private ContentType m_contentType = ContentType.Standard;

		private LineType m_lineType = LineType.SingleLine;

		private bool m_readOnly;

		private bool m_isFocused;

		private SubmitEvent m_onEndEdit = new SubmitEvent();

		private OnChangeEvent m_onValueChanged = new OnChangeEvent();

		// Never null; cut to characterLimit (0 = none); shown on textComponent; onValueChanged when it changes.
		public string text
		{
			get { return m_text ?? ""; }
			set { SetText(value, true); }
		}

		public Text textComponent
		{
			get { return m_textComponent; }
			set { m_textComponent = value; }
		}

		public Graphic placeholder
		{
			get { return m_placeholder; }
			set { m_placeholder = value; }
		}

		public int characterLimit
		{
			get { return m_characterLimit; }
			set
			{
				m_characterLimit = Math.Max(0, value);
				SetText(m_text, true);
			}
		}

		public ContentType contentType
		{
			get { return m_contentType; }
			set { m_contentType = value; }
		}

		public LineType lineType
		{
			get { return m_lineType; }
			set { m_lineType = value; }
		}

		public bool readOnly
		{
			get { return m_readOnly; }
			set { m_readOnly = value; }
		}

		public bool isFocused
		{
			get { return m_isFocused; }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_onEndEdit; }
			set { m_onEndEdit = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		public void SetTextWithoutNotify(string input)
		{
			SetText(input, false);
		}

		public void ActivateInputField()
		{
			if (IsActive() && IsInteractable())
			{
				m_isFocused = true;
			}
		}

		// Ends editing: onEndEdit gets the text when the field had focus.
		public void DeactivateInputField()
		{
			if (!m_isFocused)
			{
				return;
			}
			m_isFocused = false;
			m_onEndEdit.Invoke(text);
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		private void SetText(string value, bool sendCallback)
		{
			string v = value ?? "";
			if (m_lineType == LineType.SingleLine)
			{
				v = v.Replace("\n", "").Replace("\r", "");
			}
			if (m_characterLimit > 0 && v.Length > m_characterLimit)
			{
				v = v.Substring(0, m_characterLimit);
			}
			if (m_textComponent != null)
			{
				m_textComponent.text = v;
			}
			if (v == m_text)
			{
				return;
			}
			m_text = v;
			if (sendCallback)
			{
				m_onValueChanged.Invoke(v);
			}
		}
	}
}
