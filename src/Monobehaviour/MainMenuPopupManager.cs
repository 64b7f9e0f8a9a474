/*
 * Configures main-menu popups from an Inspector list and adds steps for showing a popup and
 * pressing its button: a highlighted object, a close callback, a granted gatcha offer and a forced
 * drive mission. AddPopup stores the highlight and the callback on the popup's info before queuing
 * it by type. ShowPopup then stacks this handler in MainMenuManager and highlights the object.
 * PressPopupButton starts exit transition 1 on the popup's container, runs the base handling and
 * then the extra steps. A current popup type of 0 means no popup is valid.
 */
using System;
using System.Collections;
using UnityEngine;

public class MainMenuPopupManager : AbstractPopupManager<MainMenuPopupManager>, IDismissablePopupHandler
{
    private const string MAIN_MENU_ID = "MainMenu";

    [Serializable]
	public class MainMenuPopupInfo : AbstractPopupInfo {
		[SerializeField]
		private MainMenuPopupType m_mainMenuPopupType;
		[SerializeField]
		private MainMenuPopupType m_nextMainMenuPopupType;
		[SerializeField]
		private MainMenuGroupType m_mainMenuGroupType;
		
        /// <summary>
        /// An empty string skips the mission step or the offer step in PressPopupButton.
        /// </summary>
        public string callMissionId;
        public string gatchaOfferId;
        public bool selectBestCar;
        public GameObject m_highlightGO;
        public Action m_onCloseCallback;

		public override int GetPopupType() {
			return (int)m_mainMenuPopupType;
		}

		public override int GetNextPopupType() {
			return (int)m_nextMainMenuPopupType;
		}
		
		public override int GetPopupGroupType() {
			return (int)m_mainMenuGroupType;
		}
        public void SetHighlightGO(GameObject highlightGO)
        {
            m_highlightGO = highlightGO;
        }
        public void SetOnCloseCallback(Action onClose)
        {
            m_onCloseCallback = onClose;
        }
    }

	[SerializeField]
	private MainMenuPopupInfo[] m_mainMenuPopupList = null;
	
	protected ArrayList m_mainMenuPopupInfoArrayList = null;
	
	protected MenuTransitionerContainer m_mtc = null;

	protected override ArrayList GetPopupList ()
	{
		// The list is built from the serialized array on first use and then cached. An empty array
		// returns null and caches nothing, so the check runs again on the next call.
		if (m_mainMenuPopupInfoArrayList == null){
			if (m_mainMenuPopupList.Length == 0){
				return null;
			}
			
			m_mainMenuPopupInfoArrayList = new ArrayList(m_mainMenuPopupList);
		}
		
		return m_mainMenuPopupInfoArrayList;
	}

	protected MenuTransitionerContainer GetMTC(){
		// The container is taken from the popup that is current on the first call. Later calls
		// return that same container.
		if (m_mtc == null) {
			m_mtc = m_currentPopup.GetComponent<MenuTransitionerContainer>();
		}

		return m_mtc; 
	}

	protected override bool IsPopupValid (int popupType){
		return !(m_currentPopupType == 0);
	}
	
	protected override void InvalidateCurrentPopup (){
		m_currentPopupType = 0;
	}
	
	protected override string GetGroupSetId(){
		return MAIN_MENU_ID;
	}
	
	protected override bool[] GetPopupGroupStateList(){
		return GetPopupGroupStateList(typeof(MainMenuGroupType));
	}
	
	public override void ClosePopup ()
	{
		base.ClosePopup ();

		// The base close runs first. Group completion is reported only if a popup type is still
		// current and its info marks completePopupGroup.
		if (m_currentPopupType == 0)
			return;

		AbstractPopupInfo popupInfo = GetPopupInfo(m_currentPopupType);
		
		if (popupInfo.completePopupGroup) 
		{
			MonoSingleton<SwrveEventsManager>.Instance.PopupGroupCompleted((MainMenuGroupType)popupInfo.GetPopupGroupType());
		}	
	}


    public bool AddPopup(int popupType, GameObject highlightGO, Action onCloseCallback)
    {
        // The highlight and the callback are stored only when highlightGO is not null. A callback
        // passed with a null highlight is dropped.
        if (highlightGO != null)
        {
            MainMenuPopupInfo info = (MainMenuPopupInfo)GetPopupInfo(popupType);
            info.SetHighlightGO(highlightGO);
            info.SetOnCloseCallback(onCloseCallback);
        }

        return AddPopup(popupType);
    }

    protected override void ShowPopup(int popupType, bool updateShownState)
    {
        base.ShowPopup(popupType, updateShownState);
        //push this popup handler in the MainMenuManager stack
        MonoSingleton<MainMenuManager>.Instance.StackPopupHandler(this);

        //highlight database stuf
        MainMenuPopupInfo popupInfo = (MainMenuPopupInfo)GetPopupInfo(popupType);
        if (popupInfo.m_highlightGO != null)
        {
            MonoSingleton<MainMenuManager>.Instance.GetGameObjectHighlighter().Highlight(popupInfo.m_highlightGO);
            // The popup's "BG" child is hidden during the highlight. PressPopupButton shows it
            // again after a successful press.
            m_currentPopup.transform.FindChild("BG").gameObject.SetActive(false);
        }
    }

    public override void PressPopupButton(bool wasSuccessful){
        //init return to menus exit anim
        GetMTC().OnEnter(1);

        base.PressPopupButton(wasSuccessful);

        // The extra steps run only on success, and only if the current type is still registered.
        if (wasSuccessful && m_popupDictionary.ContainsKey(m_currentPopupType)){
            MainMenuPopupInfo popupInfo = (MainMenuPopupInfo)GetPopupInfo(m_currentPopupType);

            if (popupInfo.m_onCloseCallback != null)
            {
                popupInfo.m_onCloseCallback();
            }

            if (popupInfo.m_highlightGO != null)
            {
                m_currentPopup.transform.FindChild("BG").gameObject.SetActive(true);
            }

            string gatchaIdRef = popupInfo.gatchaOfferId;

            if (gatchaIdRef.Length > 0) 
            {
                CardSystem.GatchaOffer newOffer = MonoSingleton<CardSystem.CardDatabase>.Instance.GetGatchaOfferByID(gatchaIdRef);
                if (newOffer != null) 
                {
                    // Takes the card ID up to "_FTUE", so "COP_FTUE" gives "COP". The offer is
                    // granted only if the roster has no patrol for that card.
                    string cardIdRef = newOffer.GetCardsPack()[0].ID.Substring(0, newOffer.GetCardsPack()[0].ID.IndexOf("_FTUE"));
                    CardSystem.Patrol patrol = RosterManager.InstanceDirect.GetPatrol((CardSystem.PatrolCardDef) MonoSingleton<CardSystem.CardDatabase>.Instance.GetCardByID(cardIdRef));

                    if (patrol == null)
                    {
                        newOffer.GrantContent(SwrveEventsManager.EPurchasePlace.eFromMainMenu, newOffer);
                    }
                }

                // The animation content list is cleared whenever an offer ID is set, whether or
                // not the offer was found.
                MonoSingleton<GatchaAnimationManager>.Instance.m_contentList.Clear();
            }

            string callMissionId = popupInfo.callMissionId;

            if (callMissionId.Length > 0)
            {
				// Forces the configured mission and passes the best-car flag through to it.
				MonoSingleton<DriveMissionManager>.Instance.ForceDriveMission(callMissionId, popupInfo.selectBestCar);
            }
        }
    }
    /// <summary>
    /// Explicit interface implementation that forwards to the inherited OnBack.
    /// </summary>
    void IDismissablePopupHandler.OnBack()
    {
        OnBack();
    }
}
