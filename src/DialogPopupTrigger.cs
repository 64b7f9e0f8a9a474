using UnityEngine;

public class DialogPopupTrigger : MonoBehaviour
{

    [SerializeField]
    bool m_showDialogOnEnter;
    [SerializeField]
    DialogPopupType m_onEnterDialogPopupType;

    [SerializeField]
    bool m_showDialogOnExit;
    [SerializeField]
    DialogPopupType m_onExitDialogPopupType;

    [SerializeField]
    bool m_shouldNotPuase;

    bool m_onEnterDone;
    bool m_onExitDone;

    void OnTriggerEnter(Collider other)
    {
        //If I don't show the dialog on enter or the onenter was already shown
        if (!m_showDialogOnEnter || m_onEnterDone)
            return;

        //Something collided with the player
        if (other.gameObject.layer == GameConstants.s_LayerPlayer)
        {
            // Set before the popup call so later entries are ignored until RestartTrigger clears
            // it.
            m_onEnterDone = true;

            //If I should not show others, remove trigger
            if (!m_showDialogOnExit || m_onExitDone)
                gameObject.SetActive(false);

            // e_None means close the current popup; the return also skips the unpause below.
            if (m_onEnterDialogPopupType == DialogPopupType.e_None)
            {
                MonoSingleton<DialogPopupManager>.Instance.ClosePopup();
                return;
            }
            MonoSingleton<DialogPopupManager>.Instance.AddPopup((int)m_onEnterDialogPopupType);

        }

        // Also reached for non-player colliders while the enter dialog is still pending.
        if (m_shouldNotPuase)
            MonoSingleton<PauseManager>.Instance.SetPauseStatus(false);

    }

    /// <summary>
    /// Mirrors OnTriggerEnter, but e_None never returns early and there is no unpause step.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        //If I don't show the dialog on exit or the onexit was already shown
        if (!m_showDialogOnExit || m_onExitDone)
            return;

        //Something collided with the player
        if (other.gameObject.layer == GameConstants.s_LayerPlayer)
        {
            m_onExitDone = true;

            //If I should not show others, remove trigger
            if (!m_showDialogOnEnter || m_onEnterDone)
                gameObject.SetActive(false);

            if (m_onExitDialogPopupType == DialogPopupType.e_None)
                MonoSingleton<DialogPopupManager>.Instance.ClosePopup();
            else
                MonoSingleton<DialogPopupManager>.Instance.AddPopup((int)m_onExitDialogPopupType);
        }
    }

    /// <summary>
    /// Clears both flags and reactivates the object so both dialogs can fire again.
    /// </summary>
    public void RestartTrigger()
    {
        m_onEnterDone = false;
        m_onExitDone = false;
        gameObject.SetActive(true);
    }


}
