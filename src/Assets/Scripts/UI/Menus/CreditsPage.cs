/*
 * Runs the credits screen: OnEnter stacks the page, enables the first MovingPanels collected by
 * Init and plays the scroll animation. When that panel raises OnEnd, the page waits three seconds
 * and closes itself as the Back button would. Init must run before OnEnter, which reads the array
 * Init fills.
 */
using UnityEngine;
using System.Collections;

public class CreditsPage : AbstractMenuPage
{
    [SerializeField]
    private Animation m_scrollingAnimation;
    [SerializeField]
    private string m_scrollAnimName;

    protected MovingPanels m_movingPanels;

    private MovingPanels[] m_movingPanelsArray;

    public void Init()
    {
        // Inactive children are included.
        m_movingPanelsArray = GetComponentsInChildren<MovingPanels>(true);
    }

    private void OnCreditsFinished()
    {
        if (m_movingPanels != null)
        {
            // Unsubscribing first means a further OnEnd does not start a second delayed close.
            m_movingPanels.OnEnd -= OnCreditsFinished;
        }

        StartCoroutine(WaitAndCloseCredits());
    }

    private IEnumerator WaitAndCloseCredits()
    {
        yield return new WaitForSeconds(3.0f);

        OnBackButtonClicked();
    }

    public override void OnEnter()
    {
        // Computing the base implementation
        base.OnEnter();

        MainMenuManager.Instance.StackPage(this);

        // Setting specific data
        if (m_movingPanelsArray.Length != 0)
        {
            m_movingPanels = m_movingPanelsArray[0];

            if (m_movingPanels != null)
            {
                m_movingPanels.enabled = true;
                m_movingPanels.OnEnd += OnCreditsFinished;
            }
        }

        if (m_scrollingAnimation != null && m_scrollAnimName != null)
        {
            m_scrollingAnimation.Play(m_scrollAnimName);
        }
    }

    public override void OnExit()
    {
        if (m_movingPanels != null)
        {
            m_movingPanels.OnEnd -= OnCreditsFinished;
        }

        // Setting specific data       
        if (m_scrollingAnimation != null)
        {
            // The panel is disabled only when a scrolling animation is assigned.
            if (m_movingPanels != null)
            {
                m_movingPanels.enabled = false;
            }
            m_scrollingAnimation.Stop();
        }

        m_wakeUpTransitioner.OnEnter(3);
    }

    public void OnBackButtonClicked()
    {
        MainMenuManager.Instance.UnstackPage();
        OnExit();
    }

}
