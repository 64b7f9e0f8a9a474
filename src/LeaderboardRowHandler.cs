/*
 * Fills one leaderboard row with position, name, score and a localized rank title that GameManager
 * picks from the score.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardRowHandler : MonoBehaviour 
{
	[SerializeField] private Text m_userPositionText;
	[SerializeField] private Text m_userNameText;
	[SerializeField] private Text m_userScoreText;
	[SerializeField] private Text m_userScoreRankText;
    [SerializeField] private GameObject m_playerFrame;

	public void SetLocalPlayer()
	{
		m_playerFrame.SetActive( true );
	}

	public void Setup( int position, LeaderboardPage.LeaderboardEntry leaderboardEntry )
	{
		m_userPositionText.text = position.ToString();
		m_userNameText.text = leaderboardEntry.GetUserName();	
		m_userScoreText.text = leaderboardEntry.GetScore().ToString();
		m_userScoreRankText.text = I2.Loc.ScriptLocalization.Get( MonoSingleton<GameManager>.Instance.GetRankByCapturedCriminals ( leaderboardEntry.GetScore() ), false );
	}
	
	/// <summary>
	/// Shows the larger of the board score and the local CapturedCriminals, and writes it back into
	/// the entry: a board score of 40 and a local 55 show 55 and leave 55 in the entry. The player
	/// frame is then turned on.
	/// </summary>
	public void SetupLocalPlayer( int position, LeaderboardPage.LeaderboardEntry leaderboardEntry )
	{
		long criminals = System.Math.Max( leaderboardEntry.GetScore(), MonoSingleton<GameManager>.Instance.CapturedCriminals );
		leaderboardEntry.SetScore( criminals );
		Setup( position, leaderboardEntry );
		SetLocalPlayer();
	}
	
}
