// Stand-in for UnityEngine.UI layout, masking and effect components (Unity engine): LayoutGroup and its
// horizontal/vertical/grid kinds, LayoutElement, ContentSizeFitter, Mask, RectMask2D, Shadow, Outline and
// CanvasScaler. State only: children are not arranged, nothing is clipped or drawn; values set read back.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		private TextAnchor m_childAlignment = TextAnchor.UpperLeft;

		public TextAnchor childAlignment
		{
			get { return m_childAlignment; }
			set { m_childAlignment = value; }
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		private float m_spacing;

		private bool m_childForceExpandWidth = true;

		private bool m_childForceExpandHeight = true;

		private bool m_childControlWidth = true;

		private bool m_childControlHeight = true;

		public float spacing
		{
			get { return m_spacing; }
			set { m_spacing = value; }
		}

		public bool childForceExpandWidth
		{
			get { return m_childForceExpandWidth; }
			set { m_childForceExpandWidth = value; }
		}

		public bool childForceExpandHeight
		{
			get { return m_childForceExpandHeight; }
			set { m_childForceExpandHeight = value; }
		}

		public bool childControlWidth
		{
			get { return m_childControlWidth; }
			set { m_childControlWidth = value; }
		}

		public bool childControlHeight
		{
			get { return m_childControlHeight; }
			set { m_childControlHeight = value; }
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner
		{
			UpperLeft = 0,
			UpperRight = 1,
			LowerLeft = 2,
			LowerRight = 3
		}

		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		public enum Constraint
		{
			Flexible = 0,
			FixedColumnCount = 1,
			FixedRowCount = 2
		}

		private Corner m_startCorner = Corner.UpperLeft;

		private Axis m_startAxis = Axis.Horizontal;

		private Vector2 m_cellSize = new Vector2(100f, 100f);

		private Vector2 m_spacing = Vector2.zero;

		private Constraint m_constraint = Constraint.Flexible;

		private int m_constraintCount = 2;

		public Corner startCorner
		{
			get { return m_startCorner; }
			set { m_startCorner = value; }
		}

		public Axis startAxis
		{
			get { return m_startAxis; }
			set { m_startAxis = value; }
		}

		public Vector2 cellSize
		{
			get { return m_cellSize; }
			set { m_cellSize = value; }
		}

		public Vector2 spacing
		{
			get { return m_spacing; }
			set { m_spacing = value; }
		}

		public Constraint constraint
		{
			get { return m_constraint; }
			set { m_constraint = value; }
		}

		public int constraintCount
		{
			get { return m_constraintCount; }
			set { m_constraintCount = Mathf.Max(1, value); }
		}
	}

	public class LayoutElement : UIBehaviour
	{
		private bool m_ignoreLayout;

		private float m_minWidth = -1f;

		private float m_minHeight = -1f;

		private float m_preferredWidth = -1f;

		private float m_preferredHeight = -1f;

		private float m_flexibleWidth = -1f;

		private float m_flexibleHeight = -1f;

		private int m_layoutPriority = 1;

		public virtual bool ignoreLayout
		{
			get { return m_ignoreLayout; }
			set { m_ignoreLayout = value; }
		}

		public virtual float minWidth
		{
			get { return m_minWidth; }
			set { m_minWidth = value; }
		}

		public virtual float minHeight
		{
			get { return m_minHeight; }
			set { m_minHeight = value; }
		}

		public virtual float preferredWidth
		{
			get { return m_preferredWidth; }
			set { m_preferredWidth = value; }
		}

		public virtual float preferredHeight
		{
			get { return m_preferredHeight; }
			set { m_preferredHeight = value; }
		}

		public virtual float flexibleWidth
		{
			get { return m_flexibleWidth; }
			set { m_flexibleWidth = value; }
		}

		public virtual float flexibleHeight
		{
			get { return m_flexibleHeight; }
			set { m_flexibleHeight = value; }
		}

		public virtual int layoutPriority
		{
			get { return m_layoutPriority; }
			set { m_layoutPriority = value; }
		}
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained = 0,
			MinSize = 1,
			PreferredSize = 2
		}

		private FitMode m_horizontalFit = FitMode.Unconstrained;

		private FitMode m_verticalFit = FitMode.Unconstrained;

		public FitMode horizontalFit
		{
			get { return m_horizontalFit; }
			set { m_horizontalFit = value; }
		}

		public FitMode verticalFit
		{
			get { return m_verticalFit; }
			set { m_verticalFit = value; }
		}
	}

	public class Mask : UIBehaviour
	{
		private bool m_showMaskGraphic = true;

		public bool showMaskGraphic
		{
			get { return m_showMaskGraphic; }
			set { m_showMaskGraphic = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Graphic graphic
		{
			get { return gameObject == null ? null : GetComponent<Graphic>(); }
		}
	}

	public class RectMask2D : UIBehaviour
	{
		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public Graphic graphic
		{
			get { return gameObject == null ? null : GetComponent<Graphic>(); }
		}
	}

	public class Shadow : BaseMeshEffect
	{
		private Color m_effectColor = new Color(0f, 0f, 0f, 0.5f);

		private Vector2 m_effectDistance = new Vector2(1f, -1f);

		private bool m_useGraphicAlpha = true;

		public Color effectColor
		{
			get { return m_effectColor; }
			set { m_effectColor = value; }
		}

		public Vector2 effectDistance
		{
			get { return m_effectDistance; }
			set
			{
				const float maxDistance = 600f;
				m_effectDistance = new Vector2(Mathf.Clamp(value.x, -maxDistance, maxDistance), Mathf.Clamp(value.y, -maxDistance, maxDistance));
			}
		}

		public bool useGraphicAlpha
		{
			get { return m_useGraphicAlpha; }
			set { m_useGraphicAlpha = value; }
		}
	}

	public class Outline : Shadow
	{
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize = 0,
			ScaleWithScreenSize = 1,
			ConstantPhysicalSize = 2
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight = 0,
			Expand = 1,
			Shrink = 2
		}

		private ScaleMode m_uiScaleMode = ScaleMode.ConstantPixelSize;

		private float m_scaleFactor = 1f;

		private float m_referencePixelsPerUnit = 100f;

		private Vector2 m_referenceResolution = new Vector2(800f, 600f);

		private ScreenMatchMode m_screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;

		private float m_matchWidthOrHeight;

		public ScaleMode uiScaleMode
		{
			get { return m_uiScaleMode; }
			set { m_uiScaleMode = value; }
		}

		public float scaleFactor
		{
			get { return m_scaleFactor; }
			set { m_scaleFactor = Mathf.Max(0.01f, value); }
		}

		public float referencePixelsPerUnit
		{
			get { return m_referencePixelsPerUnit; }
			set { m_referencePixelsPerUnit = value; }
		}

		public Vector2 referenceResolution
		{
			get { return m_referenceResolution; }
			set { m_referenceResolution = value; }
		}

		public ScreenMatchMode screenMatchMode
		{
			get { return m_screenMatchMode; }
			set { m_screenMatchMode = value; }
		}

		public float matchWidthOrHeight
		{
			get { return m_matchWidthOrHeight; }
			set { m_matchWidthOrHeight = value; }
		}
	}
}
