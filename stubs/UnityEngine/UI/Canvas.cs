// Stand-in for UnityEngine.Canvas and CanvasGroup (Unity engine): state only, no rendering; Canvas sorting is
// read by the UI stand-in's hit test.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		private bool m_overrideSorting;

		private int m_sortingOrder;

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

		// A canvas is a root canvas when no enabled Canvas sits above it.
		public bool isRootCanvas
		{
			get { return FindParentCanvas() == null; }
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
	}

	public sealed class CanvasGroup : Behaviour
	{
		private float m_alpha = 1f;

		public float alpha
		{
			get { return m_alpha; }
			set { m_alpha = Mathf.Clamp01(value); }
		}
	}
}
