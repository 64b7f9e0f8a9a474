/*
 * Handles in-game store purchases. It looks up prices by key in exported per-currency lists,
 * checks the player's balance, and opens a single or multi confirmation page whose callback
 * completes the purchase. Patrol card prices depend on roster status and on the day's store offer.
 * It also asks PurchaseManager for in-app products for hard-currency gatcha offers, and caches the
 * returned products by product id for lookup.
 */
using CardSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreManager : MonoSingleton<StoreManager>
{
    [SerializeField]
    private SinglePurchaseConfirmPage m_purchaseConfirm;

    [SerializeField]
    private MultiPurchaseConfirmPage m_multiPurchaseConfirm;

    [SerializeField]
    private GenericPopupHandler m_purchaseGenericPopupHandler;

    /// <summary>
    /// Maps currency index 0 to the C01 list and 1 to the C02 list; filled in OnAwake.
    /// </summary>
    private static Hashtable s_currencyIdx2PriceList;

    private Hashtable m_iapSkuId2PurchasableProduct = new Hashtable();

    /// <summary>
    /// Runs parallel to each price list: a key's position here is its position in every currency
    /// list.
    /// </summary>
    [Export("PricesKeys", 10)]
    private static List<string> s_pricesKeys = new List<string>();

    [Export("PricesValues_C01", 10)]
    private static List<float> s_pricesValues_C01 = new List<float>();

    [Export("PricesValues_C02", 10)]
    private static List<float> s_pricesValues_C02 = new List<float>();

    protected override void OnAwake()
    {
        s_currencyIdx2PriceList = new Hashtable();
        s_currencyIdx2PriceList[0] = s_pricesValues_C01;
        s_currencyIdx2PriceList[1] = s_pricesValues_C02;
    }

    private void Start()
    {
        // Subscribes the handler that fills the product cache when results arrive after
        // QueryIAPGatchaOffers.
        MonoSingleton<PurchaseManager>.Instance.SubscribeToPurchaseProductsReceivedEvent(MonoSingleton<StoreManager>.Instance.OnPurchaseProductsReceived);
    }

    public static float GetPrice(string key, int currencyIdx = 0)
    {
        // Reads the key's position from the same position in the currency's list, e.g. key at
        // index 2 with currency 1 reads PricesValues_C02[2]. An unknown key returns -1; a currency
        // index other than 0 or 1 finds no list.
        int keyIndex = s_pricesKeys.IndexOf(key);
        if (keyIndex >= 0)
        {
            return (s_currencyIdx2PriceList[currencyIdx] as List<float>)[keyIndex];
        }
        return -1f;
    }

    public void TryToPurchase(float price, int currencyIdx, string desc, Action onSucceeded)
    {
        // The balance is checked when the page opens; the confirm callback deducts the price and
        // then runs onSucceeded.
        if (!IsEnoughMoney(currencyIdx, price))
        {
            ShowNotEnoughMoneyPopup();
        }
        else
        {
            m_purchaseConfirm.Init(desc, price.ToString(), delegate
            {
                MonoSingleton<PlayerStatsManager>.Instance.AddCurrencyAmount(currencyIdx, 0f - price);
                onSucceeded();
            });
        }
    }

    public void TryToPurchase(float price, int currencyIdx, string desc, Action onSucceeded, EEnhancerItemId item)
    {
        if (!IsEnoughMoney(currencyIdx, price))
        {
            ShowNotEnoughMoneyPopup();
        }
        else
        {
            m_multiPurchaseConfirm.InitPowerUp(desc, price, delegate
            {
                MonoSingleton<PlayerStatsManager>.Instance.AddCurrencyAmount(currencyIdx, 0f - price);
                onSucceeded();
            }, item);
        }
    }

    public static int GetQuantity(int offerQuantity, PatrolCardDef pcd)
    {
        // Caps the offer at the stock still achievable, e.g. an offer of 5 with 3 remaining gives
        // 3.
        return Mathf.Min(offerQuantity, pcd.GetRemainingAchievableStock());
    }

    public void TryToPurchase(StoreOffer storeOffer, int currencyIdx, string desc, PatrolCardDef pcd, Action onSucceeded)
    {
        // The price depends on roster status and the offer; see GetTruePrice.
        float price = GetTruePrice(pcd, storeOffer);
        if (!IsEnoughMoney(currencyIdx, price))
        {
            ShowNotEnoughMoneyPopup();
            return;
        }
        float quantity = ((storeOffer == null) ? 1 : GetQuantity(storeOffer.PatrolAmount, pcd));
        // Unlike the other overloads, this callback deducts no currency itself; it only calls
        // onSucceeded.
        m_multiPurchaseConfirm.InitPatrol(desc, pcd, storeOffer, delegate
        {
            onSucceeded();
        });
    }

    public void TryToPurchase(string key, int currencyIdx, string desc, Action onSucceeded)
    {
        // Resolves the key with GetPrice and forwards to the price-based overload.
        TryToPurchase(GetPrice(key, currencyIdx), currencyIdx, desc, onSucceeded);
    }

    public void TryToPurchase(string key, int currencyIdx, string desc, Action onSucceeded, EEnhancerItemId item)
    {
        TryToPurchase(GetPrice(key, currencyIdx), currencyIdx, desc, onSucceeded, item);
    }

    public void ShowGenericOkPopup(string titleKey, string descriptionKey)
    {
        m_purchaseGenericPopupHandler.Setup(titleKey, descriptionKey, null, delegate
        {
        }, null);
        // Stacked with the main menu manager before being shown.
        MonoSingleton<MainMenuManager>.Instance.StackPopupHandler(m_purchaseGenericPopupHandler);
        m_purchaseGenericPopupHandler.gameObject.SetActive(true);
    }

    public void ShowAppQuitConfirmationPopup()
    {
        // Confirming quits the app; the other action does nothing.
        m_purchaseGenericPopupHandler.Setup(string.Empty, "AppQuitConfirmationDescriptionKey", null, delegate
        {
            Application.Quit();
        }, delegate
        {
        });
        MonoSingleton<MainMenuManager>.Instance.StackPopupHandler(m_purchaseGenericPopupHandler);
        m_purchaseGenericPopupHandler.gameObject.SetActive(true);
    }

    public void ShowNotEnoughMoneyPopup()
    {
        ShowGenericOkPopup("NotEnoughMoneyTitleKey", "NotEnoughMoneyDescriptionKey");
    }

    public bool IsEnoughMoney(int currencyIdx, float price)
    {
        return price <= MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount(currencyIdx);
    }

    public float GetTruePrice(PatrolCardDef pcd, StoreOffer storeOffer = null)
    {
        // A card not yet in the roster costs its first-purchase price, whatever the offer.
        if (!pcd.IsInRoster())
        {
            return pcd.FirstPurchasePrice;
        }
        if (storeOffer == null)
        {
            storeOffer = GetOffer(pcd);
        }
        // With an offer, the price is capped quantity times unit price, e.g. 3 × 50 = 150. Without
        // one, it is the later purchase price of the card reached by upgrading.
        return (storeOffer == null) ? pcd.GetAchievablePatrolDefByUpgrading().LaterPurchasePrice : ((float)GetQuantity(storeOffer.PatrolAmount, pcd) * storeOffer.GetPatrolLaterUnitPrice(pcd));
    }

    private StoreOffer GetOffer(PatrolCardDef pcd)
    {
        DateTime nextResetDateTime = PatrolBuyPageContributor.GetNextResetDateTime();
        DateTime now = DateTime.Now;
        // Offers are keyed by date. When the next reset falls on today's day of the month,
        // yesterday's set is used; otherwise today's is used. Only the day number is compared.
        DateTime key = ((now.Day != nextResetDateTime.Day) ? DateTime.Today : DateTime.Today.AddHours(-24.0));
        if (MonoSingleton<CardDatabase>.Instance.GetStoreOffers().ContainsKey(key))
        {
            List<StoreOffer> list = MonoSingleton<CardDatabase>.Instance.GetStoreOffers()[key];
            // Searches only the first NB_STANDARD_OFFERS entries, matching the card's fusion
            // material ID against each offer's patrol ID.
            for (int i = 0; i < Mathf.Min(PatrolBuyPageContributor.NB_STANDARD_OFFERS, list.Count); i++)
            {
                if (pcd.FusionMaterial.ID == list[i].PatrolID)
                {
                    return list[i];
                }
            }
        }
        return null;
    }

    public void QueryIAPGatchaOffers()
    {
        ArrayList gatchaOffers = MonoSingleton<CardDatabase>.Instance.GetGatchaOffers();
        List<string> list = new List<string>();
        for (int i = 0; i < gatchaOffers.Count; i++)
        {
            GatchaOffer gatchaOffer = (GatchaOffer)gatchaOffers[i];
            // Only hard-currency offers carry store SKUs to query; no query is sent if there are
            // none.
            if (gatchaOffer.Currency == ECurrencyType.eHardCurrency)
            {
                list.Add(gatchaOffer.IapSKU);
            }
        }
        if (list.Count != 0)
        {
            MonoSingleton<PurchaseManager>.Instance.QueryProducts(list.ToArray());
        }
    }

    public void OnPurchaseProductsReceived(List<PurchasableProduct> productList)
    {
        // The cache is rebuilt on each response. A null list leaves it empty, and a repeated
        // product id keeps the last entry.
        m_iapSkuId2PurchasableProduct.Clear();
        if (productList == null)
        {
            return;
        }
        for (int i = 0; i < productList.Count; i++)
        {
            m_iapSkuId2PurchasableProduct[productList[i].productId] = productList[i];
        }
    }

    public PurchasableProduct GetPurchasableProduct(string iapSkuId)
    {
        // Returns null for ids missing from the latest response.
        return m_iapSkuId2PurchasableProduct.ContainsKey(iapSkuId) ? ((PurchasableProduct)m_iapSkuId2PurchasableProduct[iapSkuId]) : null;
    }
}
