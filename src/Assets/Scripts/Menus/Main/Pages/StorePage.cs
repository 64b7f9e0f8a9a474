/*
 * The store screen, which passes its lifecycle calls on to its buy page contributors. Entering
 * reloads the game data, enters each contributor and subscribes to the multi-purchase dialog's
 * close event so the store refreshes and saves. Exiting unsubscribes, exits the contributors and
 * waits for the exit transition to end before the base exit runs.
 */
using Sellaria.ExcelGameDataToJson;
using UnityEngine;

[AddComponentMenu("PagesUI/Store")]
public class StorePage : AbstractMenuPage
{
    [SerializeField]
    private AbstractBuyPageContributor[] m_contributors = null;

    [SerializeField]
    GameObject m_iapSectionGO = null;
    [SerializeField]
    GameObject m_redeemCodeSectionGO = null;

    public override void OnEnter()
    {
        base.OnEnter();
        Init();
        MultiPurchaseConfirmPage.OnClose += RefreshAndSave;
    }

    void UpdateGlobalDynamicSystems()
    {
        BaseDataJsonLoader.Import();
    }

    public override void Refresh()
    {
        for (int i = 0; i < m_contributors.Length; ++i)
        {
            m_contributors[i].OnRefresh();
        }
    }

    void RefreshAndSave()
    {
        Refresh();
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
    }

    private void Init()
    {
        UpdateGlobalDynamicSystems();
        for (int i = 0; i < m_contributors.Length; ++i)
        {
            m_contributors[i].OnEnter(this);
        }
    }

    private void OnExitFinished(MenuTransitionerContainer.MenuTransitioner mt)
    {
        // Removes itself so the handler runs once per exit and does not pile up over later exits.
        mt.OnExitEvent -= OnExitFinished;
        base.OnExit();
    }

    public override void OnExit()
    {
        MultiPurchaseConfirmPage.OnClose -= RefreshAndSave;
        for (int i = 0; i < m_contributors.Length; ++i)
        {
            m_contributors[i].OnExit();
        }
        m_wakeUpTransitioner.GetMenuTransitioner((int)eState.Exit).OnExitEvent += OnExitFinished;
        m_wakeUpTransitioner.OnEnter((int)eState.Exit);
    }
}
