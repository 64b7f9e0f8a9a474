/*
 * Base class for purchase confirmation dialogs. Init fills in the product name and price, stores
 * the action to run and opens the page, which stacks it on the main menu. The confirm button,
 * wired in Awake, runs the stored action. The back button unstacks the page and plays exit
 * transition 1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class PurchaseConfirmPage : AbstractMenuPage
{
    [SerializeField]
    protected UnityEngine.UI.Text m_productName = null;
    [SerializeField]
    protected Button m_confirmButton = null;
    [SerializeField]
    protected Text m_priceLabel = null;


    protected Action m_onPurchaseConfirmed;

    protected void Awake()
    {
        m_confirmButton.onClick.AddListener(ConfirmPurchase);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        MonoSingleton<MainMenuManager>.Instance.StackPage(this);
    }

    public override void OnExit()
    {
        GetComponent<MenuTransitionerContainer>().OnEnter(1);
    }

    public virtual void Init(string productName, string priceText, Action success)
    {
        m_productName.text = productName;
        m_priceLabel.text = priceText;
        m_onPurchaseConfirmed = success;
        this.gameObject.SetActive(true);
        OnEnter();
    }

    public virtual void ConfirmPurchase()
    {
        m_onPurchaseConfirmed();
    }

    public void OnBackButtonClicked()
    {
        MonoSingleton<MainMenuManager>.Instance.UnstackPage();
        OnExit();
    }
}
