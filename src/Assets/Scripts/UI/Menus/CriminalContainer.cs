/*
 * Builds one gang row of the criminal list: localized gang name, a portrait per criminal with the
 * last one marked as boss, a capture progress bar and a reward button. The button is live only
 * when every criminal in the section is captured and the prize is unclaimed. Claiming grants the
 * section's gacha offer content, marks the prize claimed and has the owning page rebuild every
 * row.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class CriminalContainer : MonoBehaviour
{
    [SerializeField] private Text m_gangName;
    [SerializeField] private CriminalConfig m_prefabPortrait;
    [SerializeField] private Transform m_portraitsContainer;
    [SerializeField] private RewardCriminal m_gangButton;

    private CriminalListPage m_owner;
    private string m_gachaOfferID;
    private int m_section;

    public void Setup(int section, List<string> criminals, CriminalListPage owner)
    {
        m_owner = owner;
        m_section = section;

        int nbCaptured = 0;
        int currentDistrict = m_owner.CurrentDistrictID;
        int criminalCounter = 0;
        // District and section are zero-based here and one-based in the key; e.g. district 0,
        // section 2 gives "criminals_D1G3".
        string referenceName = "criminals_D{0}G{1}";

        m_gangName.text = I2.Loc.ScriptLocalization.Get(string.Format(referenceName, currentDistrict + 1, m_section + 1));

        foreach (string criminal in criminals)
        {
            ++criminalCounter;
            CriminalConfig currentSuspect = GameObject.Instantiate(m_prefabPortrait);
            currentSuspect.transform.SetParent(m_portraitsContainer);
            currentSuspect.transform.localScale = Vector3.one;
            currentSuspect.SetCriminalPortrait(criminal);
            currentSuspect.SetCriminalStatus(GameManager.Instance.IsCriminalCaptured(criminal));
            // Only the last criminal in the list gets the boss icon.
            currentSuspect.SetBossStatus(criminalCounter == criminals.Count);

            if(GameManager.Instance.IsCriminalCaptured(criminal))
            {
                ++nbCaptured;
            }
        }

        m_gachaOfferID = GameManager.Instance.GetGatchaOfferCapturedSuspects(currentDistrict, m_section);
        m_gangButton.SetTextButton(m_gachaOfferID);

        // The ratio uses the fixed per-gang count rather than criminals.Count; e.g. 2 captured
        // with a per-gang count of 4 gives 0.5.
        float ratio = (float)nbCaptured / GameManager.c_criminalsPerGang;
        m_gangButton.UpdateProgressBar(nbCaptured, GameManager.c_criminalsPerGang, ratio);

        if (GameManager.Instance.AllCriminalCapturedBySection(currentDistrict, m_section) && !GameManager.Instance.WasPrizeClaimed(currentDistrict, m_section))
        {
            m_gangButton.ActivateButton(ClaimReward);
            // One unit of gang-capture achievement progress is added whenever a row is built in
            // the claimable state.
            AchievementManager.Instance.AddProgress(EAchievementType.eCaptureAGang, 1f);
        }
        else
        {
            // The claimed flag picks between the collected and the not-yet-available look.
            m_gangButton.DeactivateButton(GameManager.Instance.WasPrizeClaimed(currentDistrict, m_section));
        }
    }

    private void ClaimReward()
    {
        // With no offer id, or an id with no offer, nothing is granted but the prize is still
        // marked claimed.
        if (!string.IsNullOrEmpty(m_gachaOfferID))
        {
            var gatchaOffer = CardSystem.CardDatabase.Instance.GetGatchaOfferByID(m_gachaOfferID);
            if (gatchaOffer != null)
            {
                SwrveEventsManager.Instance.GanglistCompleteGatchaEvent(m_gachaOfferID, m_owner.CurrentDistrictID);

                var cardDefinitions = gatchaOffer.GrantContent(SwrveEventsManager.EPurchasePlace.eFromGangCaptured, gatchaOffer);
                GatchaAnimationManager.Instance.GrantGatchaOfferContent(cardDefinitions, GatchaAnimationManager.GatchaType.eCriminalBox, null);
            }
        }
        GameManager.Instance.ClaimPrizeAllCaptured(m_owner.CurrentDistrictID, m_section);
        // Refresh destroys and rebuilds every row, this one included.
        m_owner.Refresh();
    }
}
