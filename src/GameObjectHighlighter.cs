/*
 * Makes one UI object stand out over a touch-blocking overlay. The constructor instantiates the
 * overlay under the given parent. Highlight shows the overlay and gives the target its own Canvas
 * at sort order 15, plus a GraphicRaycaster so the target can still receive raycasts. Unhighlight
 * hides the overlay and destroys both added components, and per-object state lives in a lazily
 * created Hashtable keyed by the GameObject.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameObjectHighlighter
{
  public GameObjectHighlighter(GameObject screenTouchInhibitorGOPrefab, Transform parentT)
  {
    m_screenTouchInhibitorGO = GameObject.Instantiate<GameObject>(screenTouchInhibitorGOPrefab);
    m_screenTouchInhibitorGO.transform.SetParent(parentT, false);
  }

  void SetScreenTouchInhibitorGOActive(bool isActive)
  {
    m_screenTouchInhibitorGO.SetActive(isActive);
  }

  Hashtable GetGo2HighlightedGameObjectInfo()
  {
    if (m_go2HighlightedGameObjectInfo == null)
    {
      m_go2HighlightedGameObjectInfo = new Hashtable();
    }
    return m_go2HighlightedGameObjectInfo;
  }

  public void Highlight(GameObject go)
  {
    SetScreenTouchInhibitorGOActive(true);

    HighlightedGameObjectInfo hgoInfo = new HighlightedGameObjectInfo();
    hgoInfo.Highlight(go);

    GetGo2HighlightedGameObjectInfo()[go] = hgoInfo;
  }

  public void Unhighlight(GameObject go)
  {
    // The overlay is hidden even when the object was never highlighted.
    SetScreenTouchInhibitorGOActive(false);

    if (GetGo2HighlightedGameObjectInfo().ContainsKey(go) == false)
      return;

    HighlightedGameObjectInfo hgoInfo = (HighlightedGameObjectInfo)GetGo2HighlightedGameObjectInfo()[go];
    hgoInfo.Unhighlight();
  }

  public struct GameObjectHierarchyPositionRelocator
  {
    /// <summary>
    /// Records a parent and a sibling index that UpdateHierarchyPosition later applies to a
    /// transform.
    /// </summary>
    public void SetReference(Transform parent, int siblingIdx)
    {
      m_parent = parent;
      m_siblingIdx = siblingIdx;
    }

    public void UpdateHierarchyPosition(Transform t, bool worldPositionStays = true)
    {
      t.SetParent(m_parent, worldPositionStays);
      t.SetSiblingIndex(m_siblingIdx);
    }

    Transform m_parent;
    int m_siblingIdx;
  }

  public class HighlightedGameObjectInfo
  {
    public void Highlight(GameObject go)
    {
      m_goCanvas = go.AddComponent<Canvas>();
      m_goCanvas.overrideSorting = true;
      // Override sorting lets this nested Canvas draw by its own order instead of its parent's.
      m_goCanvas.sortingOrder = 15;

      m_goGraphicRaycaster = go.AddComponent<GraphicRaycaster>();
    }

    public void Unhighlight()
    {
      GameObject.Destroy(m_goGraphicRaycaster);
      GameObject.Destroy(m_goCanvas);
    }

    Canvas m_goCanvas;
    GraphicRaycaster m_goGraphicRaycaster;
  }

  Hashtable m_go2HighlightedGameObjectInfo;
  GameObject m_screenTouchInhibitorGO = null;
}
