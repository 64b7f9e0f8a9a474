/*
 * Shows the daily reward screen: OnEnter activates the page, and Init sets the day label, marks
 * the days reached in the grid and plays the check-in animation on the current day. Setup must
 * supply the granted cards before Finish hands them to the gacha animation, once per visit, as a
 * regular or premium box depending on which pack is visible. OnExit hides the page and rearms
 * Finish.
 */
using UnityEngine;
using UnityEngine.UI;
using static MenuTransitionerContainer;

public class DailyRewardsPage : AbstractMenuPage
{
    [SerializeField] private Text m_dailyRewardDayText;
    [SerializeField] private Transform m_dayGridT;
    [SerializeField] private GameObject m_regularPack;
    [SerializeField] private GameObject m_premiumPack;

    private CardSystem.CardDefinition[] m_grantedCardDefinitions;
    private bool m_isFinished;

    //------------------------------------------------------------------------
    // Public Methods
    //------------------------------------------------------------------------
    public override void OnEnter()
    {
        gameObject.SetActive(true);

        // Compute basic stuff
        base.OnEnter();

        // Setup the DailyReward related stuff
        Init();
    }

    public void Setup(CardSystem.CardDefinition[] grantedCardDefinitions)
    {
        m_grantedCardDefinitions = grantedCardDefinitions;
    }

    // Set the correct day reward and start the animation
    public void Init()
    {
        //Set the text day
        int dayNumber = PlayerStatsManager.Instance.GetDailyRewardsTracker().GetConsecutiveDailyRewards() % DailyRewardsManager.Instance.GetNumberOfDailyRewardDays();

        if (dayNumber == 0)
        {
            dayNumber = DailyRewardsManager.Instance.GetNumberOfDailyRewardDays();
            m_regularPack.SetActive(false);
            m_premiumPack.SetActive(true);
        }
        else
        {
            m_regularPack.SetActive(true);
            m_premiumPack.SetActive(false);
        }

        string dayText = I2.Loc.ScriptLocalization.Get("DAY") + " ";

        m_dailyRewardDayText.text = dayText + dayNumber;

        // The grid needs a "Day_text" child with one child per day, and "counter_dayN" children
        // numbered from 1, each with a "Ready" child.
        Transform texts = m_dayGridT.FindChild("Day_text");
        int counter = 0;

        // Enable the "Get Reward" text
        for (; counter < dayNumber; ++counter)
        {
            // Days 1 through dayNumber get their label and have their Ready marker turned on.
            texts.GetChild(counter).GetComponent<Text>().text = dayText + (counter + 1).ToString();
            m_dayGridT.FindChild("counter_day" + (counter + 1)).FindChild("Ready").gameObject.SetActive(true);
        }
        
        // start the anim for the current
        Animation anim = m_dayGridT.FindChild("counter_day" + dayNumber).GetComponent<Animation>();
        GameManager.Instance.PlayAnimationWithRealTime(anim, anim["DailyDayCheckIN"]);

        // Disable the not yet reached ones
        for (int size = DailyRewardsManager.Instance.GetNumberOfDailyRewardDays(); counter < size; ++counter)
        {
            // counter continues from dayNumber, so later days get only a label and their Ready
            // marker is left as it was.
            texts.GetChild(counter).GetComponent<Text>().text = dayText + (counter + 1).ToString();
        }
    }

    public void Finish()
    {
        // Repeated calls in one visit grant the cards only once.
        if (m_isFinished)
        {
            return;
        }
        m_isFinished = true;

        // The premium box is chosen whenever the regular pack is hidden, which Init does on the
        // last day of a cycle.
        GatchaAnimationManager.Instance.GrantGatchaOfferContent(m_grantedCardDefinitions, m_regularPack.activeSelf ? GatchaAnimationManager.GatchaType.eDailyRewardRegular : GatchaAnimationManager.GatchaType.eDailyRewardPremium, gameObject);
    }

    //------------------------------------------------------------------------
    // Menu Transition - Handler
    //------------------------------------------------------------------------
    public void OnOutTransitionExit(MenuTransitioner mt)
    {
        mt.OnExitEvent -= OnOutTransitionExit;

        // Compute further Exit algorithm
        OnExit();
    }

    public override void OnExit()
    {
        base.OnExit();

        gameObject.SetActive(false);

        // Cleared so the next visit can call Finish again.
        m_isFinished = false;
    }
}
