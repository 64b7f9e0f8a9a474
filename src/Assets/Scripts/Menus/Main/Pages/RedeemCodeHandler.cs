/*
 * Lets the player type a redeem code on the touch keyboard and exchange it for a gatcha offer,
 * once per code. EnterCode receives the typed text through KeyboardHandler. RedeemCode checks the
 * lowercased code against the codes already used and against the database's code table.
 */
using UnityEngine;
using UnityEngine.UI;

public class RedeemCodeHandler : MonoBehaviour
{
    [SerializeField]
    Text m_codeLabel = null;
    
    string m_code = string.Empty;

    void OnEnable()
    {
        m_codeLabel.text = I2.Loc.ScriptLocalization.Get("store_Redeem_input");
    }

    public void OpenKeyboard()
    {
        PersistentSingletonComponent<KeyboardHandler>.InstanceLazy.SetKeyboard(TouchScreenKeyboard.Open(m_code), EnterCode);
    }

    public void RedeemCode()
    {
        // A code that was already used and an unknown code both show the same failure popup.
        if (MonoSingleton<PlayerStatsManager>.Instance.RedeemedCodes.Contains(m_code.ToLower()))
        {
            MonoSingleton<StoreManager>.Instance.ShowGenericOkPopup("store_RedeemFail_title", "store_RedeemFail_desc");
            return;
        }

        string offerId;
        if(MonoSingleton<CardSystem.CardDatabase>.Instance.GetRedeemCodes().TryGetValue(m_code.ToLower(), out offerId))
        {
            // Records the code and clears the input before granting, so the same code is refused
            // on a later attempt.
            MonoSingleton<PlayerStatsManager>.Instance.RedeemedCodes.Add(m_code.ToLower());
            m_code = string.Empty;
            m_codeLabel.text = I2.Loc.ScriptLocalization.Get("store_Redeem_input");
            MonoSingleton<GatchaAnimationManager>.Instance.GrantGatchaOfferContent(
                MonoSingleton<CardSystem.CardDatabase>.Instance.GetGatchaOfferByID(offerId),
                GatchaAnimationManager.GatchaType.eRegularBox,
                SwrveEventsManager.EPurchasePlace.eFromRedeemCode);
        }
        else
        {
            MonoSingleton<StoreManager>.Instance.ShowGenericOkPopup("store_RedeemFail_title", "store_RedeemFail_desc");
        }
    }

    private void EnterCode(string code)
    {
        m_code = m_codeLabel.text = code;
        // Unregisters the keyboard once the text has arrived.
        PersistentSingletonComponent<KeyboardHandler>.InstanceLazy.SetKeyboard(null, null);
    }
}
