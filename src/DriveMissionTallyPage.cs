/*
 * Mission victory tally that shows respect, currency, crime-rate bonus and the experience bar,
 * then plays a sequence of animation steps. OnEnter fills a list of coroutine factories in order:
 * the intro wait, then either a rank-up bar sequence or a plain bar fill, then an optional star
 * step, then the outro. PlayTally runs them one after another and then asks GameManager for a
 * reward explanation popup. Show is the entry point: for special-criminal missions it first plays
 * a criminal-captured transition, and only that transition's exit callback reveals the tally.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class DriveMissionTallyPage : AbstractMenuPage
{
  private const int m_cCriminalCapturedTransitionerIdx = 0;

  [SerializeField] private Transform m_portraitHolder = null;
  [SerializeField] private AnimationClip m_rankUpAnim = null;
  [SerializeField] private DynamicSoundGroup m_rankUpSFX = null;
  [SerializeField] private Text m_currentRank = null;
  [SerializeField] private Text m_nextRankLabel = null;
  [SerializeField] private Image m_expBar = null;
  [SerializeField] private MenuTransitionerContainer m_criminalCapturedMTC = null;
  [SerializeField] private Transform m_criminalPortraitContainerT = null;
  [SerializeField] private Text m_missionRespect = null;
  [SerializeField] private Text m_earnedRespect = null;
  [SerializeField] private Text m_totalRespect = null;
  [SerializeField] private Text m_rewardNameObteined = null;
  [SerializeField] private Text m_earnedCurrency = null;
  [SerializeField] private Text m_crimeRateAtStakeText = null;
  [SerializeField] private GameObject m_rankUpBox = null;
  
  MenuTransitionerContainer m_transitionerContainer;
  public static Reward s_reward;

  /// <summary>
  /// These are factories rather than started coroutines, so each step starts only when PlayTally
  /// reaches it.
  /// </summary>
  List<System.Func<IEnumerator>> m_animList = new List<System.Func<IEnumerator>>();

  public string MissionRewardGachaID { get; private set; }

  Animation m_anim = null;
  bool m_finishIntro = false;

  PlayerStatsManager m_statsManager = null;


  public override void OnEnter()
  {
    base.OnEnter();

    m_transitionerContainer = GetComponent<MenuTransitionerContainer>();

    m_statsManager = MonoSingleton<PlayerStatsManager>.Instance;

    // Cleared so that steps from a previous entry are not replayed.
    m_animList.Clear();

    DriveMissionConfig mission = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();

    m_animList.Add(Ie_InAnim); 

    if (MonoSingleton<PlayerStatsManager>.Instance.HasRankedUp)
    {
      m_animList.Add(RankUpAnimations);

      // On a rank-up the label starts at the old rank, one below the current rank.
      m_currentRank.text = (MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank() - 1).ToString();
      m_rankUpBox.SetActive(true);
    }
    else
    {
      m_currentRank.text = MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString();
      m_animList.Add(SkipToRewards);
    }

    if (MonoSingleton<MissionHandler>.Instance.m_missionRewardCollected)
    {
      m_animList.Add(Ie_StarAnim);
      // Records one collected mission reward when the star step is queued.
      MonoSingleton<MissionHandler>.Instance.AddMissionRewardCollected(1);
    }
    m_animList.Add(Ie_OutAnim);

    m_missionRespect.text = MonoSingleton<PlayerStatsManager>.Instance.GetMissionRankExperience().ToString();
    // A negative respect penalty is displayed as 0.
    m_earnedRespect.text = Mathf.Clamp(MonoSingleton<PlayerStatsManager>.Instance.GetRespectPenalty(), 0f, float.PositiveInfinity).ToString();
    m_totalRespect.text = MonoSingleton<PlayerStatsManager>.Instance.GetTotalRespectEarned().ToString();
    m_earnedCurrency.text = MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyEarned().ToString();
    m_crimeRateAtStakeText.text = mission.GetCrimeRateBonus().ToString() + "%";

    // The starting fill is the previous experience over the current rank's threshold; the queued
    // bar steps then overwrite it.
    m_expBar.fillAmount = m_statsManager.GetPlayerLastExp() / m_statsManager.GetExpToNextRank(m_statsManager.GetPlayerRank());

    StartCoroutine(PlayTally());
  }
  #region Animation

  /// <summary>
  /// Runs in three phases: fill from the old experience to full on the old rank's threshold, play
  /// the rank-up animation, then fill from empty to the new experience on the new rank's threshold.
  /// Each yield waits for the nested coroutine to finish.
  /// </summary>
  IEnumerator RankUpAnimations()
  {
    PlayerStatsManager statsManager = MonoSingleton<PlayerStatsManager>.Instance;
    float lastExp = statsManager.GetPlayerLastExp();
    float newExp = statsManager.GetPlayerExp();
    float nextRankExp = statsManager.GetExpToNextRank(statsManager.GetPlayerRank());


    float max = statsManager.GetExpToNextRank(statsManager.GetPlayerLastRank());
    yield return StartCoroutine(AnimateExpBar(lastExp, max, max));
    yield return StartCoroutine(RankUpAndWait());
    yield return StartCoroutine(AnimateExpBar(0, newExp, nextRankExp));
  }

  IEnumerator SkipToRewards()
  {

    float lastExp = m_statsManager.GetPlayerLastExp();
    float newExp = m_statsManager.GetPlayerExp();
    float nextRankExp = m_statsManager.GetExpToNextRank(m_statsManager.GetPlayerRank());

    yield return StartCoroutine(AnimateExpBar(lastExp, newExp, nextRankExp));
  }

  /// <summary>
  /// The fill starts at lastExp / rankUpExp and rises by 0.015 per frame. Example: last 20, new 50
  /// and threshold 100 give a start of 0.2 and a loop bound of 30 / 1.5 = 20 frames, ending at 0.5.
  /// A fractional bound rounds up, and a newExp at or below lastExp runs no frames.
  /// </summary>
  IEnumerator AnimateExpBar(float lastExp, float newExp, float rankUpExp)
  {
    float minFill = lastExp / rankUpExp;
    float deltaFill = 0.015f;

    // The label shows the current rank in every bar phase, including the fill on the old rank.
    m_nextRankLabel.text = MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString();
    m_expBar.fillAmount = minFill;
    for (int i = 0; i < (newExp - lastExp) / (rankUpExp * deltaFill); i++)
    {
      m_expBar.fillAmount += deltaFill;
      yield return null;
    }
  }


  IEnumerator RankUpAndWait()
  {
    MonoSingleton<GameManager>.Instance.PlayAnimationWithRealTime(m_anim, m_anim[m_rankUpAnim.name]);

    if (m_rankUpSFX != null)
    {
      DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(m_rankUpSFX.name);
    }

    // Holds the sequence for the clip's full length before the second bar fill starts.
    yield return RealTime.WaitForSeconds(m_rankUpAnim.length);
  }

  IEnumerator PlayTally()
  {
    // Assigned before any step runs because RankUpAndWait reads it.
    m_anim = GetComponent<Animation>();

    foreach (var anim in m_animList)
    {
      yield return StartCoroutine(anim());
    }

    MonoSingleton<GameManager>.Instance.TryDisplayRewardExplanationPopup();
  }


  private void MarkTransitioner0AsFinished(MenuTransitionerContainer.MenuTransitioner mt)
  {
    m_transitionerContainer.GetMenuTransitioner(0).OnExitEvent -= MarkTransitioner0AsFinished;
    m_finishIntro = true;
  }

  IEnumerator Ie_InAnim()
  {
    // Waits for transitioner 0 to report its exit; this step does not start that transitioner
    // itself.
    m_transitionerContainer.GetMenuTransitioner(0).OnExitEvent += MarkTransitioner0AsFinished;
    m_finishIntro = false;
    while (m_finishIntro == false)
    {
      yield return null;
    }
  }

  private void MarkTransitioner2AsFinished(MenuTransitionerContainer.MenuTransitioner mt)
  {
    m_transitionerContainer.GetMenuTransitioner(2).OnExitEvent -= MarkTransitioner2AsFinished;
    m_finishIntro = true;
  }

  IEnumerator Ie_StarAnim()
  {
    // Subscribes before entering transitioner 2, then polls the shared m_finishIntro flag each
    // frame until the exit handler sets it.
    m_transitionerContainer.GetMenuTransitioner(2).OnExitEvent += MarkTransitioner2AsFinished;
    m_transitionerContainer.OnEnter(2);
    m_finishIntro = false;
    while (m_finishIntro == false)
    {
      yield return null;
    }
  }

  IEnumerator Ie_OutAnim()
  {
    // The reward name is the localized text for the gacha ID that GameManager reports.
    MissionRewardGachaID = MonoSingleton<GameManager>.Instance.GetMissionRewardGatchaID();
    m_rewardNameObteined.text = ScriptLocalization.Get(MissionRewardGachaID, false);

    m_transitionerContainer.OnEnter(1);
    // Yields a single frame without waiting for transitioner 1, so PlayTally moves straight on to
    // the reward popup.
    yield return null;
  }

  #endregion

  private void ShowTally()
  {
    // Activates the object before OnEnter so that the tally coroutine can start on it.
    gameObject.SetActive(true);

    OnEnter();
  }
  private void OnCriminalCapturedAnimFinished(MenuTransitionerContainer.MenuTransitioner mt)
  {
    // One-shot handler: it detaches itself, hides the criminal-captured container, then shows the
    // tally.
    m_criminalCapturedMTC.GetMenuTransitioner(m_cCriminalCapturedTransitionerIdx).OnExitEvent -= OnCriminalCapturedAnimFinished;
    m_criminalCapturedMTC.gameObject.SetActive(false);

    ShowTally();
  }

  private void PlayCriminalCapturedAnim()
  {
    m_criminalCapturedMTC.GetMenuTransitioner(m_cCriminalCapturedTransitionerIdx).OnExitEvent += OnCriminalCapturedAnimFinished;
    m_criminalCapturedMTC.OnEnter(m_cCriminalCapturedTransitionerIdx);
  }
  public void Show()
  {
    DriveMissionConfig mission = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
    // Plain missions skip the criminal sequence and send the victory event with the current retry
    // count.
    if (!mission.ShowSpecialCriminalInfo())
    {
      ShowTally();

      CardSystem.Patrol patrol = MonoSingleton<GameManager>.Instance.GetSelectedPatrol();
      MonoSingleton<SwrveEventsManager>.Instance.MissionVictory(mission,
                                                                  patrol.GetDefinition() as CardSystem.PatrolCardDef,
                                                                  HUDManager.s_failRetryCounter);
      return;
    }

    string criminalPortraitPath = mission.GetSelectedCriminalPortraitPath();
    // The portrait is instantiated only if the prefab loads; the capture call below runs either
    // way.
    GameObject criminalPortraitPrefab = Resources.Load<GameObject>(criminalPortraitPath);
    if (criminalPortraitPrefab != null)
    {
      GameObject criminalPortrait = Instantiate(criminalPortraitPrefab);
      criminalPortrait.transform.SetParent(m_criminalPortraitContainerT, false);
    }

    MonoSingleton<GameManager>.Instance.CaptureCriminal(mission.GetSelectedCriminalPortraitPath());

    // The container is activated before its transitioner is entered; the tally appears only from
    // that transitioner's exit handler.
    m_criminalCapturedMTC.gameObject.SetActive(true);
    PlayCriminalCapturedAnim();
  }
}
