using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Facebook.Unity;
using System;
using UnityEngine.UI;

public class LeaderboardPage : AbstractMenuPage {

	[SerializeField]
	private Transform m_gridLeadersContainerT = null;
	[SerializeField]
	private Transform m_gridAroundPlayerContainerT = null;
	[SerializeField]
	private GameObject m_gridLeadersPlayer = null;
	[SerializeField]
	private GameObject m_leaderboardRowPrefab = null;
	[SerializeField]
	private LeaderboardRowHandler[] m_topThreeRowHandlers = null;
	[SerializeField]
	private GameObject m_offlineNotification = null;

	public class LeaderboardEntry{
		private string m_userName;
		private string m_userId;
		private long m_score;

		public LeaderboardEntry(string userName, string userId, long score){
			m_userName = userName;
			m_userId = userId;
			m_score = score;
		}

		public string GetUserName(){return m_userName;}
		public string GetUserId(){return m_userId;}		
		public long GetScore(){return m_score;}
		public void SetScore(long score){m_score = score;}
	};

	private bool m_wereScoresReceived = false;

	public override void OnEnter(){
		base.OnEnter ();
		Init ();
	}

	public void Init(){
		m_offlineNotification.SetActive (false);

		if (!PersistentSingletonComponent<FacebookManager>.InstanceDirect.IsFBLoggedIn()) {
			if (m_wereScoresReceived) {
				m_wereScoresReceived = false;
				CleanPreviousEntries ();
			}
			
			m_offlineNotification.SetActive (true);
			//Subscribe to LogIn callback method
			Button notificationButton = m_offlineNotification.GetComponentInChildren<Button> (true);
			// Clears earlier listeners so repeated Init calls leave one click handler on the
			// button.
			notificationButton.onClick.RemoveAllListeners ();
			notificationButton.onClick.AddListener (() => {
				PersistentSingletonComponent<FacebookManager>.InstanceDirect.OnFBLoginSuccessful += FacebookLogInSuccess;
				PersistentSingletonComponent<FacebookManager>.InstanceDirect.FBLogIn ();
			});
		} else {
			TryLoginForPublishActions ();
		}
	}

	/// <summary>
	/// Returns the local player's 1-based rank, or -1 when absent. Each row must hold "user" with
	/// "id" and "name", and a long "score".
	/// </summary>
	private int GetPlayerPosition(List<object> scoreList){
		for (int i = 0; i < scoreList.Count; ++i) {
			Dictionary<string, object> row = (Dictionary<string, object>)(scoreList[i]);
			Dictionary<string, object> userInfo = (Dictionary<string, object>)(row["user"]);
			string userId = (string) userInfo["id"];

			if (userId == PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserId()){
				//returns position in list (1 based)
				return i + 1;
			}
		}

		return -1;
	}

	/// <summary>
	/// A row's displayed rank is fromPos plus its index. playerPos is compared on the same 1-based
	/// scale.
	/// </summary>
	private void SetupRows(Transform containerT, ArrayList leaderboardEntries, int fromPos, int playerPos){
		for (int i = 0; i < leaderboardEntries.Count; ++i) {
			GameObject rowGO = Instantiate<GameObject>(m_leaderboardRowPrefab);
			LeaderboardRowHandler rowHandler = rowGO.GetComponent<LeaderboardRowHandler>();
			rowHandler.transform.SetParent(containerT, false);
			rowHandler.Setup(i + fromPos, (LeaderboardEntry) leaderboardEntries[i]);

			//is local player
			if (playerPos == i + fromPos) {
				rowHandler.SetLocalPlayer();
			}
		}
	}

	/// <summary>
	/// Fills the section shown under the top rows. With 12 entries and the player absent, indices
	/// 10 and 11 show as ranks 11 and 12, and the local player shows as rank 13 with zero score.
	/// </summary>
	private void HandleBottomSection(List<object> scoreList, int playerPos){
		m_gridLeadersPlayer.SetActive(true);
		ArrayList scoreDisplayList = new ArrayList();
		//player is not in the leaderboard, so show the last two entries
		if (playerPos < 0) {
			//first, display last two in the leaderboard
			for (int i = scoreList.Count - 2; i < scoreList.Count; ++i) {
				Dictionary<string, object> row = (Dictionary<string, object>)(scoreList[i]);
				Dictionary<string, object> userInfo = (Dictionary<string, object>)(row["user"]);
				scoreDisplayList.Add (new LeaderboardEntry(
					(string)userInfo["name"], 
					(string)userInfo["id"], 
					(long)row["score"]));
			}
			SetupRows(m_gridAroundPlayerContainerT, scoreDisplayList, scoreList.Count-1, playerPos);

			//local player is always last, with zero score
			GameObject localPlayerRowGO = Instantiate<GameObject>(m_leaderboardRowPrefab);
			LeaderboardRowHandler localPlayerRowHandler = localPlayerRowGO.GetComponent<LeaderboardRowHandler>();
			localPlayerRowHandler.transform.SetParent(m_gridAroundPlayerContainerT, false);
			localPlayerRowHandler.SetupLocalPlayer(scoreList.Count + 1, new LeaderboardEntry(PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserName(), PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserId(), 0));
		}
		//player is in the middle of the leaderboard somewhere
		else {
			//compute intervals[start, end)
			int start = Mathf.Min(playerPos - 2, scoreList.Count);
			int end = Mathf.Min(playerPos + 2, scoreList.Count);
			//add scores to list, with userName and userId
			for (int i = start - 1; i < end; ++i) {
				Dictionary<string, object> row = (Dictionary<string, object>)(scoreList[i]);
				Dictionary<string, object> userInfo = (Dictionary<string, object>)(row["user"]);
				scoreDisplayList.Add (new LeaderboardEntry(
					(string)userInfo["name"], 
					(string)userInfo["id"], 
					(long)row["score"]));
			}
			SetupRows(m_gridAroundPlayerContainerT, scoreDisplayList, start, playerPos);
		}
	}

	/// <summary>
	/// The top-three handlers are taken to be the first children of m_gridLeadersContainerT, so
	/// destroying starts at their count. Destroy is deferred to the end of the frame, so childCount
	/// does not shrink inside the loop.
	/// </summary>
	private void CleanPreviousEntries(){
		//reset flag and clean previous entries
		m_gridLeadersPlayer.SetActive(false);
		//first 3 rows were static objects, so we keep the prefab instances
		int startChildIndex = 0;
		for (; startChildIndex < m_topThreeRowHandlers.Length; ++startChildIndex) {
			m_topThreeRowHandlers[startChildIndex].gameObject.SetActive(false);
		}
		//the rest of the rows were created, so we destroy them
		for (; startChildIndex < m_gridLeadersContainerT.childCount; ++startChildIndex) {
			Destroy(m_gridLeadersContainerT.GetChild(startChildIndex).gameObject);
		}
		
		foreach (Transform child in m_gridAroundPlayerContainerT) {
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Layout: ranks 1 to 3 go into the fixed rows and grid rows start at rank 4. When the player
	/// is far down or absent from a long list, the grid shows only ranks 4 and 5, and
	/// HandleBottomSection shows the rest.
	/// </summary>
	private void OnFacebookScoresReceived(IGraphResult gr){
		//if we already received scores, we need to clean previous list
		if (m_wereScoresReceived) {
			CleanPreviousEntries();
		}
		else {
			m_wereScoresReceived = true;
		}
		
		//table for q1-3, no player element
		m_gridLeadersPlayer.SetActive(false);
		List<object> scoreList = null;
		// Without a "data" list, only the local player is shown, as rank 1 with zero score.
		if (!Utilities.TryGetValue<List<object>>(gr.ResultDictionary, "data", out scoreList)) {
			//no friends are using, show local player
			m_topThreeRowHandlers[0].gameObject.SetActive(true);
			m_topThreeRowHandlers[0].SetupLocalPlayer(1, new LeaderboardEntry(PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserName(), PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserId(), 0));
			return;
		}
		int playerPos = GetPlayerPosition (scoreList);
		//here we differentiate if the user has less than 4 leaderboard entries
		ArrayList scoreDisplayList = new ArrayList();
		//we take the players within the first 4 locations
		int i;
		//setup first 3 rows
		int stop = Mathf.Min(3, scoreList.Count);
		for (i = 0; i < stop; ++i) {
			//add scores to list, with userName and userId
			Dictionary<string, object> row = (Dictionary<string, object>)(scoreList[i]);
			Dictionary<string, object> userInfo = (Dictionary<string, object>)(row["user"]);
			m_topThreeRowHandlers[i].gameObject.SetActive(true);
			m_topThreeRowHandlers[i].Setup(i + 1, new LeaderboardEntry(
				(string)userInfo["name"], 
				(string)userInfo["id"], 
				(long)row["score"]));
			//is local player
			if (playerPos == i + 1) {
				m_topThreeRowHandlers[i].SetLocalPlayer();
			}
		}
		//first 3 are set, but all are friends with less score, so we exit here
		if (stop < 3) {
			//add local player
			if (playerPos < 0) {
				m_topThreeRowHandlers[i].gameObject.SetActive(true);
				m_topThreeRowHandlers[i].SetupLocalPlayer(i + 1, new LeaderboardEntry(PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserName(), PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserId(), 0));
			}
			
			return;
		}

		//for the following sections, we take a block of 10 entries
		//compute intervals[start, end)
		int start = Mathf.Min(10, scoreList.Count);
		//if player is near the start/end of the group, we take a block of 5
		bool onlyTop5 = false;
		// Example: 10 entries with the player absent gives ranks 4 and 5 here, then ranks 9 and 10
		// and the player at 11 below. With the player at rank 9 or 10 of exactly 10, ranks 4 to 10
		// are shown here instead.
		if ((playerPos > 8 && scoreList.Count > 10)
		   || (playerPos < 0 && scoreList.Count > 9)) {
			onlyTop5 = true;
			start = 5;
		}

		//add top 5 to list, with userName and userId
		for (; i < start; ++i) {
			Dictionary<string, object> row = (Dictionary<string, object>)(scoreList[i]);
			Dictionary<string, object> userInfo = (Dictionary<string, object>)(row["user"]);
			scoreDisplayList.Add (new LeaderboardEntry(
				(string)userInfo["name"], 
				(string)userInfo["id"], 
				(long)row["score"]));
		}
		// i started at 3, so the first grid row is rank 4.
		SetupRows(m_gridLeadersContainerT, scoreDisplayList, 4, playerPos);

		if (!onlyTop5) {
			//add local player if it's appropriate
			if (playerPos < 0) {
				GameObject localPlayerRowGO = Instantiate<GameObject>(m_leaderboardRowPrefab);
				LeaderboardRowHandler localPlayerRowHandler = localPlayerRowGO.GetComponent<LeaderboardRowHandler>();
				localPlayerRowHandler.transform.SetParent(m_gridLeadersContainerT, false);
				localPlayerRowHandler.SetupLocalPlayer(start + 1, new LeaderboardEntry(PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserName(), PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserId(), 0));
			}
		}
		else {
			HandleBottomSection(scoreList, playerPos);
		}
	}

	private void OnFacebookPublishActionsAllowed(){
		//make request for scores
		FB.API("/"+FB.AppId+"/scores", HttpMethod.GET, OnFacebookScoresReceived);
	}

	private void CanFacebookPublishActions(bool canPublish){
		// Unsubscribes itself first, so each subscription handles a single answer.
		PersistentSingletonComponent<FacebookManager>.InstanceDirect.FBNotifyCanPublishActionsEvent -= CanFacebookPublishActions;

		if (!canPublish){
			return;
		}

		OnFacebookPublishActionsAllowed();
	}

	private void FacebookLogInSuccess(){
		m_offlineNotification.SetActive (false);
		MonoSingleton<GameManager>.Instance.ReportLeaderboardScore();

		TryLoginForPublishActions ();
	}

	private void TryLoginForPublishActions(){
		if (!PersistentSingletonComponent<FacebookManager>.InstanceDirect.CanPublishActions) {
			// Removing before adding keeps exactly one subscription even when this runs several
			// times.
			PersistentSingletonComponent<FacebookManager>.InstanceDirect.FBNotifyCanPublishActionsEvent -= CanFacebookPublishActions;
			PersistentSingletonComponent<FacebookManager>.InstanceDirect.FBNotifyCanPublishActionsEvent += CanFacebookPublishActions;
			PersistentSingletonComponent<FacebookManager>.InstanceDirect.LoginForPublishActions();
			return;
		}

		OnFacebookPublishActionsAllowed ();
	}

	private void OnExitFinished(MenuTransitionerContainer.MenuTransitioner mt)
	{
		// The transitioner is reused, so the handler must detach to run once per exit.
		mt.OnExitEvent -= OnExitFinished;
		
		base.OnExit();
	}

	/// <summary>
	/// Unlike the base class, this does not hide the page at once. It plays transitioner 1 of
	/// m_wakeUpTransitioner and hides the page when that finishes. m_wakeUpTransitioner must be set
	/// here, although the base OnEnter allows it to be null.
	/// </summary>
	public override void OnExit()
	{
		m_wakeUpTransitioner.GetMenuTransitioner (1).OnExitEvent += OnExitFinished;
		m_wakeUpTransitioner.OnEnter(1);		
	}		
}
