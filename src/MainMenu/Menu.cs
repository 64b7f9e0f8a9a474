/*
 * Defines a base for menu pages, which play an optional wake-up transition on entry and deactivate
 * themselves on exit. It also defines a Menu that enters its initial pages and then refreshes
 * every listed page when it starts. The Menu keeps a stack of pages that callers push and pop.
 * Restart clears this stack before the initial pages are entered.
 */
using UnityEngine;
using System.Collections;

public abstract class AbstractMenuPage : MonoBehaviour {
	[SerializeField]
	protected MenuTransitionerContainer m_wakeUpTransitioner = null;

	[SerializeField]
	protected int m_wakeUpTransitionerIndex = 0;
	
	private string m_id = null;
	
	public string Id{
		get{return m_id;}
		set{m_id = value;}
	}
	
	public virtual void OnEnter()
	{
		if (m_wakeUpTransitioner != null)
		{
			m_wakeUpTransitioner.OnEnter(m_wakeUpTransitionerIndex);		
		}
	}

	public MenuTransitionerContainer.MenuTransitioner GetWakeUpTransitioner(){
		// Returns null when no container is assigned, so callers must check the result.
		return m_wakeUpTransitioner == null ? null : m_wakeUpTransitioner.GetMenuTransitioner (m_wakeUpTransitionerIndex);
	}

	public virtual void OnExit()
	{
		gameObject.SetActive(false);
	}	
	
	public virtual void Refresh(){
	}
}

public class Menu : MonoBehaviour {

	[SerializeField]
	protected AbstractMenuPage[] m_pages = null;
	
	[SerializeField]
	private AbstractMenuPage[] m_initialPages = null;
	
	/// <summary>
	/// This is a non-generic Stack, so Pop and Peek cast back to AbstractMenuPage. Both throw
	/// InvalidOperationException when the stack is empty.
	/// </summary>
	protected Stack m_activePageStack = new Stack ();
	
	private void Start ()
	{
		// Restart runs first, so pages are entered before they are refreshed.
		Restart ();
		
		RefreshPages ();
	}

	protected virtual void OnStart()
	{
		for (int i = 0; i < m_initialPages.Length; ++i)
		{
			m_initialPages[i].OnEnter();			
		}
	}
	
	private void RefreshPages()
	{
		for (int i = 0; i < m_pages.Length; ++i)
		{
			AbstractMenuPage page = m_pages[i];
			page.Refresh();			
		}		
	}
	
	private void Restart()
	{	
		m_activePageStack.Clear();
		
		OnStart();
	}
	
	public void Push(AbstractMenuPage page)
	{
		m_activePageStack.Push(page);
	}
	
	public AbstractMenuPage Pop()
	{
		return (AbstractMenuPage)m_activePageStack.Pop();
	}
	
	public AbstractMenuPage Peek()
	{
		return (AbstractMenuPage)m_activePageStack.Peek();
	}
}
