/*
 * A confirmation dialog that closes itself after one purchase. The wrapped action runs the
 * caller's action if there is one, clears the stored action and exits the page.
 */
using System;
using UnityEngine;

[AddComponentMenu("PagesUI/Purchase Confirm/Single Purchase Confirm")]
public class SinglePurchaseConfirmPage : PurchaseConfirmPage
{
    public override void Init(string productName, string priceText, Action success)
    {
        Action OnSuccess = () =>
        {
            if (success != null)
            {
                success();
            }
            m_onPurchaseConfirmed = null;
            OnExit();
        };

        base.Init(productName, priceText, OnSuccess);
    }
}
