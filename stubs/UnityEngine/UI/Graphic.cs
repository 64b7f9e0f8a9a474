// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Text, Image and RawImage (Unity engine): state only, nothing
// is drawn; values set read back (Text.text is never null, Image.fillAmount is clamped to 0..1).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color m_color = Color.white;

		private Material m_material;

		private bool m_raycastTarget = true;

		public virtual Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		public virtual Material material
		{
			get { return m_material; }
			set { m_material = value; }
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

		// The nearest Canvas on this object or above it.
		public Canvas canvas
		{
			get { return gameObject == null ? null : GetComponentInParent<Canvas>(); }
		}

		public CanvasRenderer canvasRenderer
		{
			get { return gameObject == null ? null : GetComponent<CanvasRenderer>(); }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		private bool m_maskable = true;

		public bool maskable
		{
			get { return m_maskable; }
			set { m_maskable = value; }
		}
	}

	public class Text : MaskableGraphic
	{
		private string m_text = "";

		private Font m_font;

		private int m_fontSize = 14;

		private FontStyle m_fontStyle = FontStyle.Normal;

		private TextAnchor m_alignment = TextAnchor.UpperLeft;

		private float m_lineSpacing = 1f;

		private bool m_supportRichText = true;

		private bool m_resizeTextForBestFit;

		private int m_resizeTextMinSize = 10;

		private int m_resizeTextMaxSize = 40;

		private HorizontalWrapMode m_horizontalOverflow = HorizontalWrapMode.Wrap;

		private VerticalWrapMode m_verticalOverflow = VerticalWrapMode.Truncate;

		public virtual string text
		{
			get { return m_text ?? ""; }
			set { m_text = value ?? ""; }
		}

		public Font font
		{
			get { return m_font; }
			set { m_font = value; }
		}

		public int fontSize
		{
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}

		public FontStyle fontStyle
		{
			get { return m_fontStyle; }
			set { m_fontStyle = value; }
		}

		public TextAnchor alignment
		{
			get { return m_alignment; }
			set { m_alignment = value; }
		}

		public float lineSpacing
		{
			get { return m_lineSpacing; }
			set { m_lineSpacing = value; }
		}

		public bool supportRichText
		{
			get { return m_supportRichText; }
			set { m_supportRichText = value; }
		}

		public bool resizeTextForBestFit
		{
			get { return m_resizeTextForBestFit; }
			set { m_resizeTextForBestFit = value; }
		}

		public int resizeTextMinSize
		{
			get { return m_resizeTextMinSize; }
			set { m_resizeTextMinSize = value; }
		}

		public int resizeTextMaxSize
		{
			get { return m_resizeTextMaxSize; }
			set { m_resizeTextMaxSize = value; }
		}

		public HorizontalWrapMode horizontalOverflow
		{
			get { return m_horizontalOverflow; }
			set { m_horizontalOverflow = value; }
		}

		public VerticalWrapMode verticalOverflow
		{
			get { return m_verticalOverflow; }
			set { m_verticalOverflow = value; }
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4
		}

		private Sprite m_sprite;

		private Sprite m_overrideSprite;

		private Type m_type = Type.Simple;

		private FillMethod m_fillMethod = FillMethod.Radial360;

		private float m_fillAmount = 1f;

		private bool m_fillClockwise = true;

		private int m_fillOrigin;

		private bool m_fillCenter = true;

		private bool m_preserveAspect;

		public Sprite sprite
		{
			get { return m_sprite; }
			set { m_sprite = value; }
		}

		// Reads back the override when one is set, else the sprite.
		public Sprite overrideSprite
		{
			get { return m_overrideSprite != null ? m_overrideSprite : m_sprite; }
			set { m_overrideSprite = value; }
		}

		public Type type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		public FillMethod fillMethod
		{
			get { return m_fillMethod; }
			set { m_fillMethod = value; }
		}

		public float fillAmount
		{
			get { return m_fillAmount; }
			set { m_fillAmount = Mathf.Clamp01(value); }
		}

		public bool fillClockwise
		{
			get { return m_fillClockwise; }
			set { m_fillClockwise = value; }
		}

		public int fillOrigin
		{
			get { return m_fillOrigin; }
			set { m_fillOrigin = value; }
		}

		public bool fillCenter
		{
			get { return m_fillCenter; }
			set { m_fillCenter = value; }
		}

		public bool preserveAspect
		{
			get { return m_preserveAspect; }
			set { m_preserveAspect = value; }
		}
	}

	public class RawImage : MaskableGraphic
	{
		private Texture m_texture;

		private Rect m_uvRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_texture; }
			set { m_texture = value; }
		}

		public Rect uvRect
		{
			get { return m_uvRect; }
			set { m_uvRect = value; }
		}
	}
}
