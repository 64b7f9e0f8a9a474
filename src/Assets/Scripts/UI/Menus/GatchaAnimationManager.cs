using System.Collections.Generic;
using CardSystem;
using UnityEngine;
using UnityEngine.UI;

// Plays the gatcha box: shows what the last grants gave (card, amount before and after) until the player closes it, then runs
// the out transition, whose exit is the "animation finished" event.
public class GatchaAnimationManager : MonoSingleton<GatchaAnimationManager>
{
	public enum GatchaType
	{
		eDailyRewardRegular,
		eDailyRewardPremium,
		eStarRewardBox,
		eCriminalBox,
		eRegularBox,
		eDailyRankUpBox
	}

	// One granted card and its amount before and after the grant.
	public class Content
	{
		public CardDefinition m_card;
		public int m_oldAmount;
		public int m_newAmount;
	}

	public List<Content> m_contentList = new List<Content>();

	[SerializeField]
	private GameObject m_background;

	[SerializeField]
	private GameObject m_box;

	[SerializeField]
	private Text m_contentText;

	[SerializeField]
	private MenuTransitionerContainer.MenuTransitioner m_outTransitioner;

	private GameObject m_caller;

	public void AddToListContent(CardDefinition card, int oldAmount, int newAmount)
	{
		m_contentList.Add(new Content { m_card = card, m_oldAmount = oldAmount, m_newAmount = newAmount });
	}

	public void RegisterOnAnimationFinished(MenuTransitionerContainer.MenuTransitioner.OnExitHandler handler)
	{
		m_outTransitioner.OnExitEvent += handler;
	}

	public void ShowBackground()
	{
		m_background.SetActive(true);
	}

	public void GrantGatchaOfferContent(GatchaOffer offer, GatchaType type, SwrveEventsManager.EPurchasePlace place)
	{
		m_contentList.Clear();
		offer.GrantContent(place, offer);
		Play(type, null);
	}

	public void GrantGatchaOfferContent(CardDefinition[] cards, GatchaType type, GameObject caller = null)
	{
		Play(type, caller);
	}

	private void Play(GatchaType type, GameObject caller)
	{
		m_caller = caller;
		string text = type.ToString();
		foreach (Content content in m_contentList)
		{
			text += "\n" + content.m_card.GetDefName() + " " + content.m_oldAmount + " > " + content.m_newAmount;
		}
		m_contentText.text = text;
		m_background.SetActive(true);
		m_box.SetActive(true);
	}

	// The player closes the box.
	public void CloseBox()
	{
		m_box.SetActive(false);
		m_background.SetActive(false);
		m_contentList.Clear();
		m_outTransitioner.SetMenuTransitionerContainer(GetComponent<MenuTransitionerContainer>());
		GameObject caller = m_caller;
		MenuTransitionerContainer.MenuTransitioner.OnExitHandler handler = null;
		handler = delegate
		{
			m_outTransitioner.OnExitEvent -= handler;
			if (caller != null)
			{
				caller.SendMessage("OnOutTransitionExit", m_outTransitioner, SendMessageOptions.DontRequireReceiver);
			}
		};
		m_outTransitioner.OnExitEvent += handler;
		m_outTransitioner.OnEnter();
	}
}
