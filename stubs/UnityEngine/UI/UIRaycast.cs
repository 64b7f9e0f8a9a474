// Stand-in helper for the Unity UI raycast (Unity engine, no rendering): a Graphic is hit when it is active and
// enabled, a raycast target, not under a disabled Canvas, and the screen point lies inside its RectTransform's
// world rect (corners from position, sizeDelta, pivot and scale; the canvas is taken as screen space, 1 unit =
// 1 pixel). A zero-size rect is never hit. Topmost first: higher canvas sorting order first, then later in
// hierarchy order first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	internal static class UIRaycast
	{
		private struct Hit
		{
			public Graphic m_graphic;

			public int m_sortingOrder;

			public int m_order;
		}

		private static readonly Vector3[] s_corners = new Vector3[4];

		// Appends the Graphics under point, topmost first.
		internal static void Raycast(Vector2 point, List<RaycastResult> results)
		{
			List<Hit> hits = new List<Hit>();
			int order = 0;
			// FindObjectsOfType walks the loaded scenes in hierarchy order.
			foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
			{
				order++;
				if (g == null || !g.raycastTarget || !g.isActiveAndEnabled)
				{
					continue;
				}
				if (!Contains(g.rectTransform, point))
				{
					continue;
				}
				Canvas canvas = NearestCanvas(g.transform);
				if (canvas != null && !canvas.enabled)
				{
					continue;
				}
				Hit hit = new Hit();
				hit.m_graphic = g;
				hit.m_sortingOrder = canvas == null ? 0 : canvas.EffectiveSortingOrder();
				hit.m_order = order;
				hits.Add(hit);
			}
			hits.Sort((a, b) => a.m_sortingOrder != b.m_sortingOrder ? b.m_sortingOrder.CompareTo(a.m_sortingOrder) : b.m_order.CompareTo(a.m_order));
			foreach (Hit hit in hits)
			{
				RaycastResult r = new RaycastResult();
				r.gameObject = hit.m_graphic.gameObject;
				r.depth = hit.m_order;
				r.sortingOrder = hit.m_sortingOrder;
				results.Add(r);
			}
		}

		internal static bool Contains(RectTransform rt, Vector2 point)
		{
			if (rt == null)
			{
				return false;
			}
			Vector2 size = rt.sizeDelta;
			if (size.x <= 0f || size.y <= 0f)
			{
				return false;
			}
			rt.GetWorldCorners(s_corners);
			float minX = s_corners[0].x;
			float maxX = s_corners[0].x;
			float minY = s_corners[0].y;
			float maxY = s_corners[0].y;
			for (int i = 1; i < 4; i++)
			{
				minX = Mathf.Min(minX, s_corners[i].x);
				maxX = Mathf.Max(maxX, s_corners[i].x);
				minY = Mathf.Min(minY, s_corners[i].y);
				maxY = Mathf.Max(maxY, s_corners[i].y);
			}
			if (maxX - minX <= 0f || maxY - minY <= 0f)
			{
				return false;
			}
			return point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;
		}

		internal static Canvas NearestCanvas(Transform t)
		{
			while (t != null)
			{
				Canvas c = t.GetComponent<Canvas>();
				if (c != null)
				{
					return c;
				}
				t = t.parent;
			}
			return null;
		}
	}
}
