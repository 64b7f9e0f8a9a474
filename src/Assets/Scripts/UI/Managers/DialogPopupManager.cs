/*
 * Builds and shows dialog popups from a serialized list of DialogPopupInfo entries, on top of the
 * queueing and grouping logic of AbstractPopupManager. When the base class asks for a popup,
 * GetPopup instantiates a config prefab under the HUD, optionally inserts an image panel and an
 * animation part, and wires the button to unstack the HUD handler and press the popup button.
 * ShowPopup registers the manager on the HUD popup stack, records whether car input is blocked,
 * saves the pause state and pauses. ClosePopup restores that saved state, and clears the input
 * block once nothing is shown or queued.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class DialogPopupManager : AbstractPopupManager<DialogPopupManager>, IDismissablePopupHandler
{
    /// <summary>
    /// Inspector-editable entry; the three enum fields reach the base class as ints through the
    /// overrides below.
    /// </summary>
    [Serializable]
    public class DialogPopupInfo : AbstractPopupManager<DialogPopupManager>.AbstractPopupInfo
    {
        [SerializeField]
        private DialogPopupType dialogPopupType;
        [SerializeField] private DialogPopupType nextDialogPopupType;
        [SerializeField] private DialogGroupType dialogGroupType;

        /// <summary>
        /// Optional extras: a sprite adds an image panel, and a prefab adds an animation part that
        /// plays m_animationClipName; with neither set, GetPopup builds a text-only popup.
        /// </summary>
        public Sprite m_popupImageSprite;
        public GameObject m_animationPopupPartPrefab;
        public string m_animationClipName;

        /// <summary>
        /// Copied into m_blockPlayerCarInputFlag when this entry's popup is shown.
        /// </summary>
        public bool blockPlayerCarInput;

        public override int GetPopupType()
        {
            return (int)dialogPopupType;
        }

        public override int GetNextPopupType()
        {
            return (int)nextDialogPopupType;
        }

        public override int GetPopupGroupType()
        {
            return (int)dialogGroupType;
        }
    }

    /// <summary>
    /// GetPopupList wraps this array lazily, so an index into either refers to the same entry.
    /// </summary>
    [SerializeField] private DialogPopupInfo[] m_dialogPopupList;

    private const string DRIVING_MISSION_ID = "DrivingMission";

    [SerializeField]
    protected FTUEPopupConfig m_infoPopupConfigPrefab;

    /// <summary>
    /// Resources path, loaded every time a popup with an image is built.
    /// </summary>
    private const string m_cPopupImagePanelPrefab = "PopupParts/PopupImagePanel";

    protected ArrayList m_dialogPopupInfoArrayList;

    /// <summary>
    /// Set per popup in ShowPopup and cleared in ClosePopup only once no popup is current or
    /// queued.
    /// </summary>
    bool m_blockPlayerCarInputFlag = false;
    public bool BlockPlayerCarInputFlag { get { return m_blockPlayerCarInputFlag; } }

    /// <summary>
    /// While set, ShowPopup forces updateShownState to false for every popup it shows.
    /// </summary>
    bool m_dontUpdateShownState;
    public bool DontUpdateShownState { set { m_dontUpdateShownState = value; } }

    /// <summary>
    /// Captured just before ShowPopup pauses and written back by ClosePopup; e.g. if the game was
    /// already paused, closing leaves it paused.
    /// </summary>
    private bool m_lastPauseState;

    protected override GameObject GetPopup(int popupType)
    {
        // Maps the popup type through the base dictionary to its index in the info list.
        int popupInfoArrayIndex = m_popupDictionary[popupType].infoArrayIndex;
        DialogPopupInfo info = (DialogPopupInfo) this.GetPopupList()[popupInfoArrayIndex];

        FTUEPopupConfig newFtuePopup;
        // The first two list entries use the info popup prefab; the same test is passed as the
        // last Setup argument below.
        if (popupInfoArrayIndex == 0 || popupInfoArrayIndex == 1)
        {
            newFtuePopup = GameObject.Instantiate(m_infoPopupConfigPrefab);
        }
        else
        {
            newFtuePopup = GameObject.Instantiate(m_popupConfigPrefab);
        }
        // Parented to the HUD without keeping world position; stored as m_currentPopup, which
        // DisposePopup destroys.
        newFtuePopup.transform.SetParent(HUDManager.Instance.transform, false);
        m_currentPopup = newFtuePopup.gameObject;
       
        // With no image or animation the popup gets only text, speaker sprite and a button that
        // pops this handler off the HUD stack before pressing the popup button.
        if (info.m_popupImageSprite == null && info.m_animationPopupPartPrefab == null)
        {
            newFtuePopup.Setup(
                    I2.Loc.ScriptLocalization.Get(info.popupTitleKeyText),
                    I2.Loc.ScriptLocalization.Get(info.popupKeyText),
                    info.m_speakerSprite,
                    null,
                    () => { HUDManager.Instance.UnstackPopupHandler(); PressPopupButton(true); }
                );

            return m_currentPopup;
        }

        //-----------------------------
        // Customize the popup
        //-----------------------------
        FTUEPopupConfig.PopupConfigContext popupConfigContext = new FTUEPopupConfig.PopupConfigContext();

        // Image 
        if(info.m_popupImageSprite != null)
        {
            popupConfigContext.imageSprite = info.m_popupImageSprite;

            GameObject popupImagePartPrefab = Resources.Load<GameObject>(m_cPopupImagePanelPrefab);
            GameObject popupImagePartGO = GameObject.Instantiate(popupImagePartPrefab);

            // Child 1 of the popup prefab holds body parts and child 0 holds top animation parts;
            // both lookups depend on that hierarchy.
            Transform additionalPartsParentT = newFtuePopup.transform.GetChild(1);
            popupConfigContext.additionalPartsParentT = additionalPartsParentT;

            popupImagePartGO.transform.SetParent(additionalPartsParentT, false);
            popupImagePartGO.transform.SetSiblingIndex(1); //Between title and text

            AbstractPopupPartConfig partConfig = popupImagePartGO.GetComponent<AbstractPopupPartConfig>();
            partConfig.Setup(popupConfigContext);

            // The panel's height is accumulated in the context so the final Setup can size the
            // popup to fit it.
            popupConfigContext.additionalHeight += partConfig.GetHeightContribution();
        }

        // Animation 
        if(info.m_animationPopupPartPrefab != null)
        {
            // When an image was also added, this overwrites additionalPartsParentT, so Setup
            // receives the top container while additionalHeight still includes the image.
            popupConfigContext.animationClipName = info.m_animationClipName;
            GameObject animationPopupPartGO = GameObject.Instantiate(info.m_animationPopupPartPrefab);

            Transform topAnimationPartsParentT = newFtuePopup.transform.GetChild(0);
            popupConfigContext.additionalPartsParentT = topAnimationPartsParentT;

            animationPopupPartGO.transform.SetParent(topAnimationPartsParentT, false);

            AbstractPopupPartConfig partConfig = animationPopupPartGO.GetComponent<AbstractPopupPartConfig>();
            partConfig.Setup(popupConfigContext);
        }

        // Same button callback as the text-only case, plus the customised context and the
        // info-popup flag.
        newFtuePopup.Setup(
            I2.Loc.ScriptLocalization.Get(info.popupTitleKeyText),
            I2.Loc.ScriptLocalization.Get(info.popupKeyText),
            info.m_speakerSprite,
            null,
            () => { HUDManager.Instance.UnstackPopupHandler(); PressPopupButton(true); },
            popupConfigContext,
            (popupInfoArrayIndex == 0 || popupInfoArrayIndex == 1)
        );

        return m_currentPopup;
    }

    protected override void DisposePopup()
    {
        Destroy(m_currentPopup);
        m_currentPopup = null;
    }

    protected override ArrayList GetPopupList()
    {
        // Built on first call; an empty serialized array returns null and leaves the list unbuilt,
        // so the check repeats on later calls.
        if (m_dialogPopupInfoArrayList == null)
        {
            if (m_dialogPopupList.Length == 0)
                return null;

            m_dialogPopupInfoArrayList = new ArrayList(m_dialogPopupList);
        }

        return m_dialogPopupInfoArrayList;
    }

    protected override bool IsPopupValid(int popupType)
    {
        // Ignores popupType: valid whenever any type is current, 0 meaning none.
        return m_currentPopupType != 0;
    }

    protected override void InvalidateCurrentPopup()
    {
        m_currentPopupType = 0;
    }

    protected override void ShowPopup(int popupType, bool updateShownState = true)
    {
        if(m_dontUpdateShownState)
        {
            updateShownState = false;
        }

        // ClosePopup shows the pause button again only once nothing is shown or queued.
        HUDManager.Instance.HidePauseButtonGameObject();

        base.ShowPopup(popupType, updateShownState);

        // Lets the HUD route back presses to this manager through IDismissablePopupHandler.
        HUDManager.Instance.StackPopupHandler(this);

        //-----------------------
        // Manage data
        //-----------------------
        int popupInfoArrayIndex = m_popupDictionary[popupType].infoArrayIndex;
        // Reads the serialized array directly, which matches GetPopupList because that list is
        // built from it.
        DialogPopupInfo info = m_dialogPopupList[popupInfoArrayIndex];
        m_blockPlayerCarInputFlag = info.blockPlayerCarInput;

        m_lastPauseState = PauseManager.Instance.IsPaused;
        PauseManager.Instance.SetPauseStatus(true);
    }

    protected override string GetGroupSetId()
    {
        return DRIVING_MISSION_ID;
    }

    protected override bool[] GetPopupGroupStateList()
    {
        return GetPopupGroupStateList(typeof(DialogGroupType));
    }

    public override void ClosePopup()
    {
        PauseManager.Instance.SetPauseStatus(m_lastPauseState);
        
        base.ClosePopup();

        // IsPopupShown also counts queued popups, so the flag and pause button stay as they are
        // while another dialog waits.
        if(!IsPopupShown())
        {
            m_blockPlayerCarInputFlag = false;
            HUDManager.Instance.ShowPauseButtonGameObject();
        }

        // After base.ClosePopup, a nonzero current type whose info has completePopupGroup sends a
        // group-completed event with that info's group type.
        if(m_currentPopupType == 0)
        {
            return;
        }

        AbstractPopupInfo popupInfo = GetPopupInfo(m_currentPopupType);
        if(popupInfo.completePopupGroup)
        {
            SwrveEventsManager.Instance.PopupGroupCompleted((DialogGroupType)popupInfo.GetPopupGroupType());
        }
    }

    public bool IsPopupShown()
    {
        // True while a popup is current or any waits in the base queue.
        return (m_currentPopupType != 0 || m_popupQueue.Count != 0);
    }

    void IDismissablePopupHandler.OnBack()
    {
        this.OnBack();
    }
}
