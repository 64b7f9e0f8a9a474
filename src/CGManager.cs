/*
 * Runs a scrolling ticker of localized messages and holds a context table for the current call.
 * Start creates the table and, only when the first two labels are assigned, lays out the ticker.
 * Update then moves both labels left each frame. A label that passes the left limit jumps right by
 * the two labels' combined width and gets a new message, so the pair cycles end to end. Each new
 * message switches between the generic and crime-rate types, and indices come from a per-type
 * shuffle bag, so no message in a set repeats until the whole set has been shown.
 */
using System.Collections;
using System.Collections.Generic;
using CardSystem;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class CGManager : MonoSingleton<CGManager>
{
    [SerializeField]
    private Text m_infoLineLabel1;

    [SerializeField]
    private Text m_infoLineLabel2;

    [SerializeField]
    private Text m_infoLineLabel3;

    /// <summary>
    /// Set only when both ticker labels exist. Until then UpdateInfoLine returns at once, so the
    /// labels never move.
    /// </summary>
    private bool m_infoLineInit;

    private float m_infoLineScrollSpeed = 175f;

    private float m_infoLineLeftLimit;

    private float m_infoLineResetDeltaX;

    /// <summary>
    /// Message count per info type, indexed by the enum's integer value. It must be as long as the
    /// bag array below, because InitRandomBagsList loops over the bags and reads this array with
    /// the same index.
    /// </summary>
    private int[] m_maxMessagesPerInfoType = new int[]
    {
        5,
        5,
        5,
        10,
        5,
        5,
        5
    };

    /// <summary>
    /// One shuffle bag per info type. Each bag holds the message indices not yet shown in the
    /// current pass.
    /// </summary>
    private List<int>[] m_infoLineRandomBagsArray = new List<int>[7];

    /// <summary>
    /// InitInfoTextType switches this before every message is picked, so the two labels receive
    /// types in turn.
    /// </summary>
    private InfoTextType m_lastInfoTextType;

    private int m_availableCallButtons;

    private int m_officersInOngoing;

    private int m_officersInOngoingDanger;

    private int m_officersInCompleted;

    private int m_officersInFailed;

    public Hashtable CurrentCallContext
    {
        get;
        private set;
    }

    private void Start()
    {
        this.CurrentCallContext = new Hashtable();
        this.InitInfoLineSystem();
    }

    private void Update()
    {
        this.UpdateInfoLine();
    }

    private void InitInfoLineSystem()
    {
        if (this.m_infoLineLabel1 && this.m_infoLineLabel2)
        {
            this.m_infoLineInit = true;
            this.InitRandomBagsList();
            float labelsWidth = 0f;
            RectTransform rectTransform = this.m_infoLineLabel1.rectTransform;
            // The negated start X is the reset point. For example, label 1 anchored at x = 100
            // gives a limit of -100.
            this.m_infoLineLeftLimit = -rectTransform.anchoredPosition.x;
            labelsWidth += rectTransform.sizeDelta.x;
            rectTransform = this.m_infoLineLabel2.rectTransform;
            labelsWidth += rectTransform.sizeDelta.x;
            // The reset jump is both widths added, so a wrapped label lands behind the other one.
            // With two 800-wide labels, a label at -101 moves to 1499.
            this.m_infoLineResetDeltaX = labelsWidth;
            this.InitInfoTextForLabel(this.m_infoLineLabel1);
            this.InitInfoTextForLabel(this.m_infoLineLabel2);
        }
    }

    private void UpdateInfoLine()
    {
        if (!this.m_infoLineInit)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        this.UpdateInfoLineLabel(this.m_infoLineLabel1, deltaTime);
        this.UpdateInfoLineLabel(this.m_infoLineLabel2, deltaTime);
    }

    private void InitRandomBagsList()
    {
        for (int i = 0; i < this.m_infoLineRandomBagsArray.Length; i++)
        {
            this.m_infoLineRandomBagsArray[i] = new List<int>();
            this.InitRandomBag((InfoTextType)i);
        }
    }

    private void InitRandomBag(InfoTextType infoTextType)
    {
        int bagIndex = (int)infoTextType;
        int messageCount = this.m_maxMessagesPerInfoType[bagIndex];
        for (int i = 0; i < messageCount; i++)
        {
            this.m_infoLineRandomBagsArray[bagIndex].Add(i);
        }
    }

    private int GetMessageIndexFromRandomBag(InfoTextType infoTextType)
    {
        int bagIndex = (int)infoTextType;
        int count = this.m_infoLineRandomBagsArray[bagIndex].Count;
        // The integer Random.Range excludes its max, so the index always falls inside the bag. The
        // bag is never empty here because it is refilled the moment it runs out.
        int index = UnityEngine.Random.Range(0, count);
        int messageIndex = this.m_infoLineRandomBagsArray[bagIndex][index];
        // Removes by value. A bag holds each index once, so this drops exactly the drawn entry.
        this.m_infoLineRandomBagsArray[bagIndex].Remove(messageIndex);
        if (this.m_infoLineRandomBagsArray[bagIndex].Count == 0)
        {
            this.InitRandomBag(infoTextType);
        }
        return messageIndex;
    }

    private void UpdateInfoLineLabel(Text label, float dt)
    {
        RectTransform component = label.GetComponent<RectTransform>();
        Vector2 anchoredPosition = component.anchoredPosition;
        // Speed is in units per second, scaled by the frame time, so scrolling does not depend on
        // frame rate.
        anchoredPosition.x -= this.m_infoLineScrollSpeed * dt;
        if (anchoredPosition.x < this.m_infoLineLeftLimit)
        {
            anchoredPosition.x += this.m_infoLineResetDeltaX;
            this.InitInfoTextForLabel(label);
        }
        component.anchoredPosition = anchoredPosition;
    }

    private void InitInfoTextForLabel(Text label)
    {
        this.InitInfoTextType();
        // Bag indices start at 0, but key suffixes start at 1. A generic draw of index 2 reads key
        // TCKR_G3.
        int messageNumber = this.GetMessageIndexFromRandomBag(this.m_lastInfoTextType) + 1;
        switch (this.m_lastInfoTextType)
        {
        case InfoTextType.Generic:
        {
            string text = "TCKR_G";
            text += messageNumber;
            label.text = ScriptLocalization.Get(text, false);
            label.color = Color.white;
            break;
        }
        case InfoTextType.CrimeRate:
        {
            string str = "TCKR_C";
            float averageCrimeRate = 0f;
            int districtCount = MonoSingleton<PlayerStatsManager>.Instance.GetDistrictCount();
            if (districtCount > 0)
            {
                float unblockedDistrictCount = 0f;
                for (int i = 0; i < districtCount; i++)
                {
                    if (!MonoSingleton<PlayerStatsManager>.Instance.IsDistrictBlocked(i))
                    {
                        averageCrimeRate += MonoSingleton<PlayerStatsManager>.Instance.GetCrimeRate(i);
                        unblockedDistrictCount += 1f;
                    }
                }
                // Averages over unblocked districts only. Blocked districts add neither rate nor
                // count.
                averageCrimeRate /= unblockedDistrictCount;
            }
            // The rate is read on a 0–100 scale. An average of 50 gives 0.5, which falls in the M
            // band and is shown in yellow.
            float crimeRateRatio = averageCrimeRate / 100f;
            if (crimeRateRatio >= 0.66f)
            {
                str += "H";
                // High crime uses the colour halfway between yellow and red.
                label.color = Color.Lerp(Color.yellow, Color.red, 0.5f);
            }
            else if (crimeRateRatio >= 0.33f)
            {
                str += "M";
                label.color = Color.yellow;
            }
            else
            {
                str += "L";
                label.color = Color.white;
            }
            str += messageNumber;
            label.text = ScriptLocalization.Get(str, false);
            break;
        }
        }
    }

    private void InitInfoTextType()
    {
        // Only the two handled types swap. Any other value stays as it is, because the switch has
        // no default.
        switch (this.m_lastInfoTextType)
        {
        case InfoTextType.Generic:
            this.m_lastInfoTextType = InfoTextType.CrimeRate;
            break;
        case InfoTextType.CrimeRate:
            this.m_lastInfoTextType = InfoTextType.Generic;
            break;
        }
    }

    public bool IsPatrolSelected(Patrol p)
    {
        // A missing key, or a value that is not a patrol list, counts as not selected, because the
        // Hashtable indexer and the as cast both give null.
        List<Patrol> list = MonoSingleton<CGManager>.Instance.CurrentCallContext[ECallContextData.eSelectedPatrols] as List<Patrol>;
        return list != null && list.Contains(p);
    }

}
