/*
 * Shows the daily patrol offers from the card database and counts down to the next daily reset.
 * Refresh picks the offer day. When the database has that day, Refresh rebuilds one button per
 * offer and caches the list in m_dailyStoreOffers, which the countdown and the purchase callback
 * both read. The first NB_STANDARD_OFFERS buttons go on this page and the rest on the sibling page
 * just before it. OnEnter starts the AnimateCountdown coroutine, OnExit stops it, and reaching the
 * reset calls Refresh again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PatrolBuyPageContributor : AbstractBuyPageContributor
{
    /// <summary>
    /// One second in TimeSpan ticks of 100 ns, the same value as TimeSpan.TicksPerSecond.
    /// </summary>
    private const long TIME_SPAN_TICK_SECOND_FRACTION_RESOLUTION = 10 * 1000 * 1000;

    public const int NB_STANDARD_OFFERS = 3;

    [SerializeField]
    GameObject m_buyItemPrefab = null;
    [SerializeField]
    Text m_countdownText = null;
    [SerializeField]
    Text m_specialCountdownText = null;

    DateTime m_nextResetDateTime;
    /// <summary>
    /// Midnight of the day whose offers are shown, used as the key into the store offer dictionary.
    /// </summary>
    DateTime m_currentDate;
    List<StoreOffer> m_dailyStoreOffers;

    public override void OnRefresh()
    {
        base.OnRefresh();
        Refresh();
    }

    /// <summary>
    /// Counts the consecutive days after currentDate whose offers in slots storeOfferStartIdx to
    /// storeOfferStartIdx + 2 match the shown offers by patrol ID, amount and discount. Example:
    /// with start 0, if the next day matches and the day after differs, it returns 1.
    /// </summary>
    int CalculateOfferRemainingDays(DateTime currentDate, int storeOfferStartIdx)
    {
        // No offer at the start index means the group is absent, so the count is 0.
        if (m_dailyStoreOffers == null || m_dailyStoreOffers.Count < storeOfferStartIdx + 1)
        {
            return 0;
        }

        int nbDaysUntilOffersChange = 0;
        List<StoreOffer> offers;
        for (DateTime day = currentDate.AddDays(1); MonoSingleton<CardSystem.CardDatabase>.Instance.GetStoreOffers().TryGetValue(day, out offers); day = day.AddDays(1))
        {
            for (var offerIdx = storeOfferStartIdx; offerIdx < storeOfferStartIdx + NB_STANDARD_OFFERS; ++offerIdx)
            {
                // If both lists end at the same slot, the day still counts as a match; if only one
                // of them ends there, it counts as a change.
                if (offerIdx >= offers.Count)
                {
                    if (offerIdx >= m_dailyStoreOffers.Count)
                    {
                        break;
                    }
                    return nbDaysUntilOffersChange;
                }
                if (offerIdx >= m_dailyStoreOffers.Count)
                {
                    return nbDaysUntilOffersChange;
                }

                StoreOffer offer = offers[offerIdx];
                StoreOffer currentOffer = m_dailyStoreOffers[offerIdx];
                if (offer.PatrolID != currentOffer.PatrolID ||
                    offer.PatrolAmount != currentOffer.PatrolAmount ||
                    offer.PatrolDiscountPartsPerUnit != currentOffer.PatrolDiscountPartsPerUnit)
                {
                    return nbDaysUntilOffersChange;
                }
            }
            ++nbDaysUntilOffersChange;
        }

        return nbDaysUntilOffersChange;
    }

    void Refresh()
    {
        m_nextResetDateTime = GetNextResetDateTime();
        m_currentDate = DateTime.Now;
        // Before the reset hour the next reset is still today, so yesterday's offers are shown.
        // Example with reset hour 6: at 03:00 this picks yesterday, while at 10:00 the next reset
        // is tomorrow and today is picked.
        if (m_currentDate.Day == m_nextResetDateTime.Day)
        {
            m_currentDate = DateTime.Today.AddHours(-24);
        }
        else
        {
            m_currentDate = DateTime.Today;
        }

        // Without offers for that day, the old buttons and m_dailyStoreOffers are left as they
        // are, although m_nextResetDateTime has already moved.
        if (!MonoSingleton<CardSystem.CardDatabase>.Instance.GetStoreOffers().ContainsKey(m_currentDate))
        {
            return;
        }

        Transform storeOffersContainer = transform.FindChild("Items");
        foreach(Transform child in storeOffersContainer)
        {
            Destroy(child.gameObject);
        }

        m_dailyStoreOffers = MonoSingleton<CardSystem.CardDatabase>.Instance.GetStoreOffers()[m_currentDate];
        int nbStandardOffers = m_dailyStoreOffers.Count >= NB_STANDARD_OFFERS ? NB_STANDARD_OFFERS : m_dailyStoreOffers.Count;
        // iterate over standard offers
        for (int offerIdx = 0; offerIdx < nbStandardOffers; ++offerIdx)
        {
            var buyButtonGo = GameObject.Instantiate(m_buyItemPrefab);
            buyButtonGo.transform.SetParent(storeOffersContainer, false);
            buyButtonGo.GetComponent<PatrolBuyButton>().Setup(this, m_dailyStoreOffers[offerIdx]);
        }

        // special offers
        Transform specialOffersPage = transform.parent.GetChild(transform.GetSiblingIndex() - 1);
        // The special page is the previous sibling under the same parent, and it is shown only
        // when there are more than three offers.
        specialOffersPage.gameObject.SetActive(m_dailyStoreOffers.Count > NB_STANDARD_OFFERS);
        storeOffersContainer = specialOffersPage.FindChild("Items");
        foreach (Transform child in storeOffersContainer)
        {
            Destroy(child.gameObject);
        }
        for (int offerIdx = NB_STANDARD_OFFERS; offerIdx < m_dailyStoreOffers.Count; ++offerIdx)
        {
            var buyButtonGo = GameObject.Instantiate(m_buyItemPrefab);
            buyButtonGo.transform.SetParent(storeOffersContainer, false);
            buyButtonGo.GetComponent<PatrolBuyButton>().Setup(this, m_dailyStoreOffers[offerIdx]);
        }
    }

    public override void OnEnter(StorePage storePage)
    {
        base.OnEnter(storePage);
        // Started by name so that the string-based StopCoroutine in OnExit can stop it.
        StartCoroutine("AnimateCountdown");
    }

    /// <summary>
    /// Returns today at the reset hour if that time is still ahead, otherwise the same hour
    /// tomorrow; exactly at the reset hour it returns tomorrow.
    /// </summary>
    public static DateTime GetNextResetDateTime()
    {
        DateTime currentTime = DateTime.Now;
        DateTime resetTime = DateTime.Today.AddHours(MonoSingleton<DailyRewardsManager>.Instance.GetRewardDailyResetHour());
        TimeSpan diff = currentTime.Subtract(resetTime);
        // hypothetical reset time already passed for today
        if (0 <= diff.CompareTo(TimeSpan.Zero))
        {
            resetTime = resetTime.AddHours(24);
        }

        return resetTime;
    }

    IEnumerator AnimateCountdown()
    {
        while (true)
        {
            TimeSpan diff = m_nextResetDateTime.Subtract(DateTime.Now);
            // At or past the reset, this rebuilds the offers, which also moves m_nextResetDateTime
            // to the following reset.
            if (0 >= diff.CompareTo(TimeSpan.Zero))
            {
                Refresh();
            }
            // Drops the sub-second part so the label shows whole seconds and the wait ends on the
            // next second. Example: 2 h 3 min 4.25 s shows 02:03:04 and waits 0.25 s.
            TimeSpan diffPartsPerSecond = new TimeSpan(diff.Ticks % TIME_SPAN_TICK_SECOND_FRACTION_RESOLUTION);
            diff = diff.Subtract(diffPartsPerSecond);
            string remainingTimeWithinDay = diff.ToString();

            var remainingDays = CalculateOfferRemainingDays(m_currentDate, 0);
            // A positive day count is put in front of the time, as in 2:02:03:04.
            m_countdownText.text = remainingDays == 0 ? remainingTimeWithinDay : remainingDays.ToString() + ":" + remainingTimeWithinDay;

            remainingDays = CalculateOfferRemainingDays(m_currentDate, NB_STANDARD_OFFERS);
            m_specialCountdownText.text = remainingDays == 0 ? remainingTimeWithinDay : remainingDays.ToString() + ":" + remainingTimeWithinDay;

            yield return new WaitForSeconds(diffPartsPerSecond.Ticks / (float)TimeSpan.TicksPerSecond);
        }
    }

    public void OnButtonClicked(StoreOffer storeOffer, int quantity, int productPrice)
    {
        CardSystem.PatrolCardDef pcd = (CardSystem.PatrolCardDef)MonoSingleton<CardSystem.CardDatabase>.Instance.GetCardByID(storeOffer.PatrolID);
        MonoSingleton<StoreManager>.Instance.TryToPurchase(
            storeOffer,
            0,
            ScriptLocalization.Get(pcd.GetDefName()),
            pcd,
            () =>
            {
                // Overwrites the quantity argument: a patrol already in the roster gets the
                // StoreManager amount, otherwise 1.
                quantity = pcd.IsInRoster() ? StoreManager.GetQuantity(storeOffer.PatrolAmount, pcd) : 1;
                bool tutoSelectionMade = pcd.FirstPurchasePrice == productPrice && quantity == 1;
                // Matched by reference; an index below three, or -1 when the offer is absent, is
                // reported as a daily deal, and any other index as a daily special.
                int standardOfferIndex = m_dailyStoreOffers.FindIndex(o => o == storeOffer);
                SwrveEventsManager.EPurchasePlace purchasePlace = standardOfferIndex < NB_STANDARD_OFFERS ? SwrveEventsManager.EPurchasePlace.eFromDailyDeals : SwrveEventsManager.EPurchasePlace.eFromDailySpecial;
                MonoSingleton<SwrveEventsManager>.Instance.VehicleObtainedDirectlyEvent(tutoSelectionMade, productPrice, pcd, purchasePlace);
                for (int i = 0; i < quantity; ++i)
                {
                    pcd.Grant(null, SwrveEventsManager.EPurchasePlace.eFromStore);
                }
                MonoSingleton<MainMenuManager>.Instance.SetPrecintNotification(true);
                MonoSingleton<GatchaAnimationManager>.Instance.m_contentList.Clear();
            }
        );
    }

    public override void OnExit()
    {
        StopCoroutine("AnimateCountdown");
    }
}
