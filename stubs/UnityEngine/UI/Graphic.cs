// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Text and Image (Unity engine): state only, nothing
// is drawn; values set read back (Text.text is never null, Image.fillAmount is clamped to 0..1).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color m_color = Color.white;

		private bool m_raycastTarget = true;

		public virtual Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_raycastTarget; }
			set { m_raycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		private string m_text = "";

		public virtual string text
		{
			get { return m_text ?? ""; }
			set { m_text = value ?? ""; }
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Filled = 3
		}

		private Sprite m_sprite;

		private Type m_type = Type.Simple;

		private float m_fillAmount = 1f;

		public Sprite sprite
		{
			get { return m_sprite; }
			set { m_sprite = value; }
		}

		public Type type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		public float fillAmount
		{
			get { return m_fillAmount; }
			set { m_fillAmount = Mathf.Clamp01(value); }
		}
	}
}
