/*
 * Lists the gangs of one district as CriminalContainer rows under a captured counter, and lets the
 * player cycle through districts. Refresh destroys existing rows and rebuilds them for
 * CurrentDistrictID, falling back to the main menu's district when the id is -1. OnExit resets the
 * id to -1 and runs the base exit only after transitioner 1 raises its exit event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CriminalListPage : AbstractMenuPage
{
    [SerializeField] private Text m_gangsCounter;

    [SerializeField] private CriminalContainer m_criminalContainerPrefab;
    [SerializeField] private Transform m_containerParent;

    [SerializeField] private Text m_districtName;
    [SerializeField] private Image m_districtSprite;

    void Start()
    {
        CurrentDistrictID = -1;
    }

    public int CurrentDistrictID
    {
        get;
        set;
    }
 
    private void OnExitFinished(MenuTransitionerContainer.MenuTransitioner mt)
    {
        // One-shot handler: unsubscribes before running the base exit.
        mt.OnExitEvent -= OnExitFinished;
        base.OnExit();
    }
    
    public override void OnExit()
    {
        CurrentDistrictID = -1; // Refresh when return to criminal's list

        if(MainMenuManager.Instance != null)
        {
            MainMenuManager.Instance.SetCriminalNotification(false);
        }
        // Subscribed before the transition starts so its exit event reaches OnExitFinished.
        m_wakeUpTransitioner.GetMenuTransitioner(1).OnExitEvent += OnExitFinished;
        m_wakeUpTransitioner.OnEnter(1);
    }

    public override void Refresh()
    {
        if (CurrentDistrictID == -1)
        {
            CurrentDistrictID = MainMenuManager.Instance.CurrentDistrictID;
        }

        DestroyElementsCreated();
        
        m_districtName.text = I2.Loc.ScriptLocalization.Get("key" + PlayerStatsManager.Instance.GetDistrictName(CurrentDistrictID));
        m_districtSprite.sprite = PlayerStatsManager.Instance.GetDistrcitSprite(CurrentDistrictID);

        int totalNumberOfSuspects = 0;
        int currentNumberOfCapturedCriminal = 0;
        GameManager.Instance.GetGangsInfo(out currentNumberOfCapturedCriminal, out totalNumberOfSuspects);

        const string counterFormatString = "{0} {1}/{2}";
        // E.g. 3 of 10 shows the uppercased label followed by "3/10".
        m_gangsCounter.text = string.Format(counterFormatString, I2.Loc.ScriptLocalization.Get("Profile_gangsCaptured").ToUpper(), currentNumberOfCapturedCriminal, totalNumberOfSuspects);

        InstantiateContainers();
    }

    private void InstantiateContainers()
    {
        List<string> suspects = GameManager.Instance.GetSuspectsByDistrict(CurrentDistrictID);

        int sectionCounter = 0;
        int minSection = GameManager.Instance.LastUncompleteSectionIndex(CurrentDistrictID);

        // Steps through suspects one gang at a time, one row per step, stopping once
        // suspectCounter passes minSection or the list end; e.g. with 4 per gang, 12 suspects and
        // minSection 4, counters 0 and 4 give two rows.
        for (int suspectCounter = 0; minSection >= suspectCounter && suspectCounter < suspects.Count; suspectCounter += GameManager.c_criminalsPerGang)
        {
            List<string> portraits = new List<string>(suspects.GetRange(suspectCounter, GameManager.c_criminalsPerGang));
            CriminalContainer container = GameObject.Instantiate(m_criminalContainerPrefab);
            container.transform.SetParent(m_containerParent);
            container.transform.localScale = Vector3.one;
            container.Setup(sectionCounter, portraits, this);

            ++sectionCounter;
        }
    }

    private void DestroyElementsCreated()
    {
        foreach (Transform child in m_containerParent)
        {
            // Destroy takes effect later in the frame, so the children being iterated stay in
            // place during the loop.
            Destroy(child.gameObject);
        }
    }
    
    public void ChangeDistrict(int i)
    {
        // Wraps at both ends; e.g. with 4 districts, 3 + 1 becomes 0 and 0 - 1 becomes 3.
        CurrentDistrictID += i;

        if (CurrentDistrictID >= PlayerStatsManager.Instance.GetDistrictCount())
        {
            CurrentDistrictID = 0;
        }
        
        if (CurrentDistrictID < 0)
        {
            CurrentDistrictID = PlayerStatsManager.Instance.GetDistrictCount() - 1;
        }

        Refresh();
    }
}
