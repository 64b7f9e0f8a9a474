// Stand-in for UnityEngine.Canvas, CanvasGroup, CanvasRenderer and RenderMode (Unity engine): state only, no
// rendering; Canvas sorting and CanvasGroup interactable/blocksRaycasts are read by the UI stand-in's hit test.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public sealed class Canvas : Behaviour
	{
		private RenderMode m_renderMode = RenderMode.ScreenSpaceOverlay;

		private Camera m_worldCamera;

		private bool m_overrideSorting;

		private int m_sortingOrder;

		private int m_sortingLayerID;

		private string m_sortingLayerName = "Default";

		private float m_scaleFactor = 1f;

		private float m_planeDistance = 100f;

		private bool m_pixelPerfect;

		public RenderMode renderMode
		{
			get { return m_renderMode; }
			set { m_renderMode = value; }
		}

		public Camera worldCamera
		{
			get { return m_worldCamera; }
			set { m_worldCamera = value; }
		}

		public bool overrideSorting
		{
			get { return m_overrideSorting; }
			set { m_overrideSorting = value; }
		}

		public int sortingOrder
		{
			get { return m_sortingOrder; }
			set { m_sortingOrder = value; }
		}

		public int sortingLayerID
		{
			get { return m_sortingLayerID; }
			set { m_sortingLayerID = value; }
		}

		public string sortingLayerName
		{
			get { return m_sortingLayerName; }
			set { m_sortingLayerName = value ?? "Default"; }
		}

		public float scaleFactor
		{
			get { return m_scaleFactor; }
			set { m_scaleFactor = value; }
		}

		public float planeDistance
		{
			get { return m_planeDistance; }
			set { m_planeDistance = value; }
		}

		public bool pixelPerfect
		{
			get { return m_pixelPerfect; }
			set { m_pixelPerfect = value; }
		}

		// A canvas is a root canvas when no enabled Canvas sits above it.
		public bool isRootCanvas
		{
			get { return FindParentCanvas() == null; }
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas c = this;
				Canvas p = c.FindParentCanvas();
				while (p != null)
				{
					c = p;
					p = c.FindParentCanvas();
				}
				return c;
			}
		}

		// The sorting order the canvas draws with: its own when it is a root or overrides sorting, else its parent's.
		internal int EffectiveSortingOrder()
		{
			if (m_overrideSorting || isRootCanvas)
			{
				return m_sortingOrder;
			}
			return FindParentCanvas().EffectiveSortingOrder();
		}

		private Canvas FindParentCanvas()
		{
			Transform t = transform == null ? null : transform.parent;
			while (t != null)
			{
				Canvas c = t.GetComponent<Canvas>();
				if (c != null && c.enabled)
				{
					return c;
				}
				t = t.parent;
			}
			return null;
		}

		public static void ForceUpdateCanvases()
		{
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		private float m_alpha = 1f;

		private bool m_interactable = true;

		private bool m_blocksRaycasts = true;

		private bool m_ignoreParentGroups;

		public float alpha
		{
			get { return m_alpha; }
			set { m_alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return m_interactable; }
			set { m_interactable = value; }
		}

		public bool blocksRaycasts
		{
			get { return m_blocksRaycasts; }
			set { m_blocksRaycasts = value; }
		}

		public bool ignoreParentGroups
		{
			get { return m_ignoreParentGroups; }
			set { m_ignoreParentGroups = value; }
		}

		// Walks the CanvasGroups from go up: false when an enabled one denies interaction (or raycasts).
		internal static bool Allows(GameObject go, bool raycasts)
		{
			Transform t = go == null ? null : go.transform;
			while (t != null)
			{
				bool stop = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (g == null || !g.enabled)
					{
						continue;
					}
					if (raycasts ? !g.m_blocksRaycasts : !g.m_interactable)
					{
						return false;
					}
					if (g.m_ignoreParentGroups)
					{
						stop = true;
					}
				}
				if (stop)
				{
					return true;
				}
				t = t.parent;
			}
			return true;
		}
	}

	public sealed class CanvasRenderer : Component
	{
		private Color m_color = Color.white;

		private bool m_cull;

		public bool cull
		{
			get { return m_cull; }
			set { m_cull = value; }
		}

		public void SetColor(Color color)
		{
			m_color = color;
		}

		public Color GetColor()
		{
			return m_color;
		}

		public void SetAlpha(float alpha)
		{
			m_color.a = alpha;
		}

		public float GetAlpha()
		{
			return m_color.a;
		}

		public void Clear()
		{
		}
	}
}
