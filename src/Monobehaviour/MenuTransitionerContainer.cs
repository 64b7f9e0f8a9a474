using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class MenuTransitionerContainer : MonoBehaviour {

	[Serializable]
	public class MenuTransitioner
	{		
		public delegate void OnExitHandler(MenuTransitioner mt); // animation for this transitioner container completed		// this handler is used when transitioning between MenutransitionerContainers, used by Inventory/Leaderboards pages for example
		
		[SerializeField]
		protected List<AbstractMenuPage> m_destPages;
		
		[SerializeField]
		private TransitionItem[] m_transitionItems = null;

		private ArrayList m_pendingTransitionItems = new ArrayList();

		//reusing coroutines caused some problems, maaking coroutines pretty much unusable, so for now, we reinstantiate coroutines
		private Hashtable m_ti2Coroutine = new Hashtable();

		private bool m_isStopping = false;

		public event OnExitHandler OnExitEvent = null;

		private MenuTransitionerContainer m_mtc;

		public void OnEnter()
		{
			// With no items, the destination pages are entered and the exit event raised at once.
			if (m_transitionItems.Length == 0)
			{
				Exit();
				return;
			}			
			
			Apply(m_transitionItems[0]);
		}
		
		protected void OnExit()
		{
			if (OnExitEvent != null)
			{		
				OnExitEvent(this);
			}
		}

		public void SetMenuTransitionerContainer(MenuTransitionerContainer mtc){
			m_mtc = mtc;
		}

		public void AddDestPage(AbstractMenuPage page) {
			m_destPages.Add(page);
		}

		private void Exit()
		{
			for (int i = 0; i < m_destPages.Count; ++i)
			{
				MonoSingleton<MainMenuManager>.Instance.EnterPage(m_destPages[i]);
			}
			
			OnExit();
		}
		
		public void Apply(TransitionItem ti)
		{
			m_pendingTransitionItems.Add(ti);
			
			// Subscribes before the coroutine starts, because StartCoroutine runs the item up to
			// its first yield immediately and events raised there must be caught.
			ti.OnReadyForNextTransitionEvent += this.ApplyNext;
			ti.OnFinishedEvent += this.Finished;

			// m_mtc must be set first. The container's OnEnter does this before calling OnEnter
			// here.
			m_ti2Coroutine[ti] = m_mtc.StartCoroutine(ti.ApplyEnum());
		}

		public void ApplyNext(TransitionItem ti)
		{
			ti.OnReadyForNextTransitionEvent -= this.ApplyNext;
			
			// The next item is chosen by array position. The last item's ready event starts
			// nothing.
			int nextTransitionIndex = Array.IndexOf(m_transitionItems, ti) + 1;
			if (nextTransitionIndex >= m_transitionItems.Length) return;
			
			Apply(m_transitionItems[nextTransitionIndex]);
		}
		
		
		public void Finished(TransitionItem ti)
		{
			ti.OnFinishedEvent -= this.Finished;

			m_ti2Coroutine.Remove(ti);
			m_pendingTransitionItems.Remove(ti);
			// Exit runs when every started item has finished.
			if (m_pendingTransitionItems.Count == 0){
				Exit();
			}
		}

		public void Stop(bool isCalledFromOnDestroy = false)
		{
			// Guards against re-entry while the items are being stopped.
			if (m_isStopping)
			{
				return;
			}
			
			m_isStopping = true;
			foreach (TransitionItem ti in m_pendingTransitionItems)
			{
				if (ti != null)
				{		
					// Unsubscribed before stopping so a stopped item cannot trigger Exit and enter
					// the destination pages.
					ti.OnFinishedEvent -= this.Finished;
					ti.Stop();
					//have to do it bc matching corout to ti is not possible here(because the field this.transitionitems is serialized)
					//however the error from calling OnDestroy here is not important because scripts are going to be destroyed anyway
					if (!isCalledFromOnDestroy){
						m_mtc.StopCoroutine((Coroutine) m_ti2Coroutine[ti]);
					}
				}				
			}

			m_pendingTransitionItems.Clear();
			m_ti2Coroutine.Clear();
			m_isStopping = false;
		}
	}

	[SerializeField]
	private MenuTransitioner[] m_menuTransitioners;

	public MenuTransitioner GetMenuTransitioner(int idx){
		// idx must be a valid index into the serialized array.
		return m_menuTransitioners[idx];
	}

	///Use to transition from this MenuTransitionerContainer to another
	///
	///When enter animations have complete, invoke MainMenuManager.EnterPage 
	///with the AbstractMenuPage to transition to
	public void OnEnter(int idx)
	{
		m_menuTransitioners[idx].SetMenuTransitionerContainer(this);
		m_menuTransitioners[idx].OnEnter();
	}

	public void OnDestroy(){
		for (int i = 0; i < m_menuTransitioners.Length; ++i){
			m_menuTransitioners[i].Stop (true);
		}
	}
}
