/*
 * Runs a page's tutorial triggers each time the menu page finishes its wake-up transition. On
 * enable it gives every trigger the page's full type name, which the conditions use as context,
 * and hooks the wake-up transitioner's exit event. Each trigger whose conditions all pass queues a
 * main menu popup, optionally with an element to highlight.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AbstractMenuPage))]
public class FTUETriggerContainer : MonoBehaviour
{
  [SerializeField] private FTUETrigger[] m_ftueTriggers = null;

  void OnEnable()
  {
    AbstractMenuPage menuPage = GetComponent<AbstractMenuPage>();
    RegisterOnMenuPageEnterCallback(menuPage);
  }

  public void OnMenuPageEnter(MenuTransitionerContainer.MenuTransitioner mt)
  {
    for (int i = 0; i < m_ftueTriggers.Length; ++i)
    {
      m_ftueTriggers[i].TryTrigger();
    }
  }

  public void RegisterOnMenuPageEnterCallback(AbstractMenuPage menuPage)
  {
    string menuPageTypeName = menuPage.GetType().FullName;

    for (int i = 0; i < m_ftueTriggers.Length; ++i)
    {
      m_ftueTriggers[i].SetMenuPageTypeName(menuPageTypeName);
    }

    MenuTransitionerContainer.MenuTransitioner mt = menuPage.GetWakeUpTransitioner();
    // Removing the handler before adding it keeps repeated OnEnable calls from subscribing twice.
    mt.OnExitEvent -= OnMenuPageEnter;
    mt.OnExitEvent += OnMenuPageEnter;
  }

  private void OnDestroy()
  {
    // Unhooks from the same wake-up transitioner, found again through the page.
    GetComponent<AbstractMenuPage>().GetWakeUpTransitioner().OnExitEvent -= OnMenuPageEnter;
  }

  [RequireComponent(typeof(AbstractMenuPage))]
  [Serializable]
  public class FTUETrigger
  {
    [SerializeField] private FTUECondition[] m_conditions = null;
    [SerializeField] private GameObject m_highlightElement = null;
    [SerializeField] private MainMenuPopupType m_onEnterMainMenuPopupType;

    private string m_menuPageTypeName = null;

    public void SetMenuPageTypeName(string menuPageTypeName)
    {
      m_menuPageTypeName = menuPageTypeName;
    }

    private bool Eval()
    {
      // Conditions are combined with AND, and an empty list passes.
      for (int conditionIdx = 0; conditionIdx < m_conditions.Length; ++conditionIdx)
      {
        if (!m_conditions[conditionIdx].Eval(m_menuPageTypeName))
        {
          return false;
        }
      }

      return true;
    }

    private void Untrigger()
    {
      GameObjectHighlighter gbHighlighter = MonoSingleton<MainMenuManager>.Instance.GetGameObjectHighlighter();

      gbHighlighter.Unhighlight(m_highlightElement);
    }

    private void DoTrigger()
    {
      Action patchParam = null;
      if (m_highlightElement != null)
      {
        // The unhighlight callback is passed only when there is an element to highlight.
        patchParam = () => { Untrigger(); };
      }

      // The highlight element passed here may be null, and in that case the callback is null as
      // well.
      MonoSingleton<MainMenuPopupManager>.Instance.AddPopup((int)m_onEnterMainMenuPopupType, m_highlightElement, patchParam);
    }

    public bool TryTrigger()
    {
      if (!Eval())
        return false;

      DoTrigger();
      return true;
    }
  }
}
