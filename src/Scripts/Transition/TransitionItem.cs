/*
 * Runs one configurable transition step that can activate objects and play a sound, then an
 * Animation clip, a tween built from serialized iTween settings, or nothing. ApplyEnum is the
 * coroutine that drives it: after DoApply starts playback, CalculateTransitionTimes turns the
 * trigger delay and finish interval into real-time deadlines. The coroutine waits for the first
 * deadline and raises OnReadyForNextTransitionEvent, then waits for the second, deactivates
 * objects and raises OnFinishedEvent. For animated steps the deadlines follow GameManager's time
 * multiplier and are rescaled by UpdateTransitionTimes while the step runs.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using DarkTonic.MasterAudio;

[Serializable]
public class TransitionItem
{
	/// <summary>
	/// Raised by ApplyEnum once the trigger delay has passed, while this step may still be playing.
	/// </summary>
	public delegate void OnReadyForNextTransitionHandler(TransitionItem ti);
	public event OnReadyForNextTransitionHandler OnReadyForNextTransitionEvent;

	public delegate void OnFinishedHandler(TransitionItem ti);
	/// <summary>
	/// Raised at the end of ApplyEnum, after the finish deadline and after
	/// m_GameObjectsToDeactivate are switched off.
	/// </summary>
	public event OnFinishedHandler OnFinishedEvent;

	public enum ETransitionType				{ simple, animated, transitioner, tweened };
	public enum EAnimationTransitionMode	{ blend, blendAdditive, crossFade, play };

	#region Constants

	/// <summary>
	/// Both delimiters are commas, so the same character separates name and value pairs and the
	/// components inside a parenthesised value.
	/// </summary>
	private const string ITWEEN_ADDITIONAL_ARGS_DELIMITER	= ",";
	private const string ITWEEN_VECTOR_COMPONENT_DELIMITER	= ",";

	#endregion Constants

	#region Serialized Fields

	[SerializeField]
	private ETransitionType m_transitionType;

	[SerializeField]
	protected bool			m_isTransitionDelayAsPercentage;
	[SerializeField]
	[Tooltip("If 'Is Transition Delay As Percentage' == true, value must be set between [0 and 100], otherwise value is interpreted as time in seconds.")]
	protected float			m_transitionTriggerDelay;

	[SerializeField]
	[Tooltip("Values 0f and -1f (not currently supported) are a special case for 'Finish Interval'. For animation and tweening mode if time is not finite (loops, etc.) then Finish Interval == -1 lets them run endlessly. Else Finish Interval == 0 is equivalent to specifying the length of the Animation or Tween Length. Otherwise the transition will be finished at the specified Finish Interval.")]
	protected float			m_finishInterval;

	[SerializeField]
	private DynamicSoundGroup	m_transitionSFX;

	[SerializeField]
	protected Animation			m_animation;
	[SerializeField]
	protected string			m_animationName;
	[SerializeField]
	protected WrapMode			m_animationWrapMode;
	[SerializeField]
	protected EAnimationTransitionMode	m_animationTransitionMode;
	[SerializeField]
	protected float				m_crossFadeLength;

	[SerializeField]
	protected GameObject m_iTTargetGO;
	[SerializeField]
	protected string m_iTType;
	[SerializeField]
	protected string m_iTMethod;
	[SerializeField]
	protected iTween.EaseType m_iTEaseType;
	[SerializeField]
	protected float m_iTTime;
	[SerializeField]
	protected float m_iTDelay;
	[SerializeField]
	protected iTween.LoopType m_iTLoopType;
	[SerializeField]
	protected string m_iTAdditionalArgs;

	/// <summary>
	/// Tween launched by PlayTween, kept so Stop can dispose it.
	/// </summary>
	private iTween m_iTween;

	[SerializeField]
	protected GameObject[] m_GameObjectsToActivate;
	[SerializeField]
	protected GameObject[] m_GameObjectsToDeactivate;

	#endregion Serialized Fields

	#region Private Fields

	/// <summary>
	/// Real-time deadlines set by CalculateTransitionTimes and shifted by UpdateTransitionTimes;
	/// ApplyEnum compares them with RealTime.time.
	/// </summary>
	private float m_animTransitionTriggerTime;
	private float m_animTransitionFinishTime;
	/// <summary>
	/// Multiplier the current deadlines were computed with, needed to rescale the remaining time
	/// when the multiplier changes.
	/// </summary>
	private float m_appliedTimeMultiplier = 1.0f;

	#endregion Private Fields

	#region Public Methods

	public float GetTransitionTriggerDelayInSecs()
	{
		float delayInSecs = 0.0f;

		if ((m_transitionType == ETransitionType.animated) && m_isTransitionDelayAsPercentage)
		{
			// As a percentage the delay is a share of the clip: 50 on a 2 s clip gives 1 s.
			// Percentages apply only to animated steps; other types read the value as seconds.
			delayInSecs = (m_transitionTriggerDelay / 100.0f) * m_animation[m_animationName].length;
		}
		else
		{
			delayInSecs = m_transitionTriggerDelay;
		}

		return delayInSecs;
	}

	public float GetFinishIntervalInSecs()
	{
		// Starts from the serialized interval; simple and transitioner steps, and any unlisted
		// type, return it unchanged.
		float finishIntervalInSecs = m_finishInterval;

		switch (m_transitionType)
		{
			case ETransitionType.simple:
				{
				}
				break;
			case ETransitionType.animated:
				{
					// A 0 interval on a clip that ends by itself becomes the clip length; looping,
					// ping-pong and clamp-forever clips keep the serialized value.
					if ((m_animationWrapMode != WrapMode.Loop) &&
						(m_animationWrapMode != WrapMode.PingPong) &&
						(m_animationWrapMode != WrapMode.ClampForever) &&
						(m_finishInterval == 0.0f))
					{
						finishIntervalInSecs = m_animation[m_animationName].length;
					}
				}
				break;
			case ETransitionType.tweened:
				{
					if ((m_iTLoopType != iTween.LoopType.loop) &&
						(m_iTLoopType != iTween.LoopType.pingPong) &&
						(m_finishInterval == 0.0f))
					{
						// A 0 interval on a non-looping tween becomes delay plus time, e.g. 0.5 +
						// 1.5 = 2 s.
						finishIntervalInSecs = m_iTDelay + m_iTTime;
					}
				}
				break;
		}

		return finishIntervalInSecs;
	}

	#endregion Public Methods

	#region Private Methods

	private void PlayAnimation()
	{
		// The wrap mode is applied to the clip state before any of the play modes below.
		m_animation[m_animationName].wrapMode = m_animationWrapMode;
		switch (m_animationTransitionMode)
		{
			case EAnimationTransitionMode.blend:
				{
					m_animation[m_animationName].blendMode    = AnimationBlendMode.Blend;
					// Both blend modes put the clip on layer 2 and play it in real time through
					// GameManager; crossFade uses the Animation's own CrossFade with
					// m_crossFadeLength, and play stops every clip on the component first.
					m_animation[m_animationName].layer = 2;
					GameManager.Instance.PlayAnimationWithRealTime(m_animation, m_animation[m_animationName]);
				}
				break;
			case EAnimationTransitionMode.blendAdditive:
				{
					m_animation[m_animationName].blendMode    = AnimationBlendMode.Additive;
					m_animation[m_animationName].layer = 2;
					GameManager.Instance.PlayAnimationWithRealTime(m_animation, m_animation[m_animationName]);
				}
				break;
			case EAnimationTransitionMode.crossFade:
				{
					m_animation.CrossFade(m_animationName, m_crossFadeLength);
				}
				break;
			case EAnimationTransitionMode.play:
				{
					m_animation.Stop();
					GameManager.Instance.PlayAnimationWithRealTime(m_animation, m_animation[m_animationName]);
				}
				break;
			default:
				break;
		}
	}

	private static object ParseITweenParensExpression(string iTweenArgs)
	{
		// Expects text like c(1, 0.5, 0): the part before the first ( becomes valueType, and the
		// part up to the first ) is split into components. Both parentheses must be present.
		int closingParenPos = iTweenArgs.IndexOf(")");
		int openingParenPos = iTweenArgs.IndexOf("(");
		string valueType = iTweenArgs.Substring(0, openingParenPos).Trim();
		iTweenArgs = iTweenArgs.Substring(openingParenPos + 1, closingParenPos - openingParenPos - 1);

		string remainingComponents = iTweenArgs;

		// Break vector components into an array
		ArrayList vectorStrList = new ArrayList();
		// Splits on each comma and trims; an empty trailing piece is dropped, so "1, 2," still
		// gives two components.
		int idx = remainingComponents.IndexOf(ITWEEN_VECTOR_COMPONENT_DELIMITER);
		while (idx >= 0)
		{
			vectorStrList.Add(remainingComponents.Substring(0, idx).Trim());
			remainingComponents = remainingComponents.Substring(idx + 1);
			idx = remainingComponents.IndexOf(ITWEEN_VECTOR_COMPONENT_DELIMITER);
		}
		remainingComponents = remainingComponents.Trim();
		if (remainingComponents.Length > 0)
		{
			vectorStrList.Add(remainingComponents);
		}

		// Count picks the type: 1 gives a float, 2 a Vector2, 3 a Color when valueType is c or
		// else a Vector3, 4 a Color with alpha or a Vector4, anything else null. The invariant
		// culture reads 0.5 the same under every device locale.
		object parensResult = null;

		// Convert array elements to correct type
		switch (vectorStrList.Count)
		{
			case 1:
				{
					parensResult = float.Parse((string) vectorStrList[0], CultureInfo.InvariantCulture);
				}
				break;
			case 2:
				{
					parensResult = new Vector2(float.Parse((string) vectorStrList[0], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[1], CultureInfo.InvariantCulture));
				}
				break;
			case 3:
				{
					if (valueType == "c")
					{
						parensResult = new Color(float.Parse((string) vectorStrList[0], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[1], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[2], CultureInfo.InvariantCulture));
					}
					else
					{
						parensResult = new Vector3(float.Parse((string) vectorStrList[0], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[1], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[2], CultureInfo.InvariantCulture));
					}
				}
				break;
			case 4:
				{
					if (valueType == "c")
					{
						parensResult = new Color(float.Parse((string) vectorStrList[0], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[1], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[2], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[3], CultureInfo.InvariantCulture));
					}
					else
					{
						parensResult = new Vector4(float.Parse((string) vectorStrList[0], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[1], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[2], CultureInfo.InvariantCulture), float.Parse((string) vectorStrList[3], CultureInfo.InvariantCulture));
					}
				}
				break;
			default:
				{
				}
				break;
		}

		return parensResult;
	}

	private Hashtable ParseITweenAdditionalArgs(Hashtable ht)
	{
		// Reads alternating names and values: "islocal, true, amount, v(1,2,3)" stores islocal as
		// the string "true" and amount as Vector3(1,2,3); a string with no comma adds nothing.
		string iTweenAdditionalArgsStr = m_iTAdditionalArgs;
		int commaPos = iTweenAdditionalArgsStr.IndexOf(ITWEEN_ADDITIONAL_ARGS_DELIMITER);
		while (commaPos >= 0)
		{
			string argName = iTweenAdditionalArgsStr.Substring(0, commaPos).Trim();
			iTweenAdditionalArgsStr = iTweenAdditionalArgsStr.Substring(commaPos + 1);

			object arg = string.Empty;

			int openingParenPos = iTweenAdditionalArgsStr.IndexOf("(");
			commaPos = iTweenAdditionalArgsStr.IndexOf(ITWEEN_ADDITIONAL_ARGS_DELIMITER);

			// A value is parenthesised when a ( comes before the next comma or no comma follows;
			// parsing then resumes after its ) so the commas inside are skipped.
			if ((openingParenPos >= 0) && ((openingParenPos < commaPos) || (commaPos < 0)))
			{
				arg = ParseITweenParensExpression(iTweenAdditionalArgsStr);
				iTweenAdditionalArgsStr = iTweenAdditionalArgsStr.Substring(iTweenAdditionalArgsStr.IndexOf(")") + 1);
				commaPos = iTweenAdditionalArgsStr.IndexOf(ITWEEN_ADDITIONAL_ARGS_DELIMITER);
			}
			else
			{
				commaPos = iTweenAdditionalArgsStr.IndexOf(ITWEEN_ADDITIONAL_ARGS_DELIMITER);
				if (commaPos >= 0)
				{
					arg = iTweenAdditionalArgsStr.Substring(0, commaPos);
				}
				else
				{
					arg = iTweenAdditionalArgsStr;
				}

				arg = ((string) arg).Trim();
			}

			// The indexer overwrites existing keys, so an additional arg replaces a base key such
			// as time set by PlayTween.
			ht[argName] = arg;

			if (commaPos < 0)
			{
				break;
			}

			iTweenAdditionalArgsStr = iTweenAdditionalArgsStr.Substring(commaPos + 1);
			commaPos = iTweenAdditionalArgsStr.IndexOf(ITWEEN_ADDITIONAL_ARGS_DELIMITER);
		}

		return ht;
	}

	private void PlayTween()
	{
		// Type and method are lower-cased; time, delay and loopType are added only when they
		// differ from 0 or none, and the additional args are merged last.
		Hashtable args = iTween.Hash("type", m_iTType.ToLower(),
			                         "method", m_iTMethod.ToLower(),
			                         "easeType", m_iTEaseType);

		if (m_iTTime != 0.0f)
		{
			args["time"] = m_iTTime;
		}

		if (m_iTDelay != 0.0f)
		{
			args["delay"] = m_iTDelay;
		}

		if (m_iTLoopType != iTween.LoopType.none)
		{
			args["loopType"] = m_iTLoopType;
		}

		args = ParseITweenAdditionalArgs(args);

		m_iTween = iTween.Launch(m_iTTargetGO, iTween.CleanArgs(args));
	}

	private void DoApply()
	{
		if (m_transitionSFX != null)
		{
			// The sound plays for every transition type, by the sound group's object name.
			MasterAudio.PlaySoundAndForget(m_transitionSFX.name);
		}

		switch (m_transitionType)
			{
				case ETransitionType.simple:
					{
					}
					break;
				case ETransitionType.transitioner:
					{
					}
					break;
				case ETransitionType.animated:
					{
						//Remove a previous registration so the handler is only registered once
						GameManager.Instance.onTimeMultiplierUpdatedEvent -= UpdateTransitionTimes;
						GameManager.Instance.onTimeMultiplierUpdatedEvent += UpdateTransitionTimes;
						PlayAnimation();
					}
					break;
				case ETransitionType.tweened:
					{
						PlayTween();
					}
					break;
				default:
					break;
			}
	}

	private void UpdateTransitionTimes(float newMultiplier)
	{
		// Only animated steps follow the multiplier.
		if (m_transitionType != ETransitionType.animated)
			return;
		// Remaining time scales by old over new multiplier: 2 s left at 1x becomes 2 × 1 / 2 = 1 s
		// when the multiplier rises to 2, for both deadlines.
		float previousTimeRemaining = m_animTransitionTriggerTime - RealTime.time;
		float newTimeRemaining = previousTimeRemaining * m_appliedTimeMultiplier / newMultiplier;
		m_animTransitionTriggerTime = RealTime.time + newTimeRemaining;
		float previousFinishTimeRemaining = m_animTransitionFinishTime - RealTime.time;
		float newFinishTimeRemaining = previousFinishTimeRemaining * m_appliedTimeMultiplier / newMultiplier;
		m_animTransitionFinishTime = RealTime.time + newFinishTimeRemaining;
		m_appliedTimeMultiplier = newMultiplier;
	}

	private void CalculateTransitionTimes()
	{
		//RealTime used to play the sequence independently of TimeMultiplier
		float triggerTime = GetTransitionTriggerDelayInSecs();
		float finishTime = GetFinishIntervalInSecs();
		float multiplier = GameManager.Instance.GetTimeMultiplier();
		m_appliedTimeMultiplier = multiplier;

		// Only animated steps are scaled: a 1 s delay at multiplier 2 waits 0.5 s of real time.
		if (m_transitionType == ETransitionType.animated && multiplier != 1.0f)
		{
			triggerTime /= multiplier;
			finishTime /= multiplier;
		}

		m_animTransitionTriggerTime = RealTime.time + triggerTime;
		m_animTransitionFinishTime = RealTime.time + finishTime;
	}

	#endregion Private Methods

	#region Coroutines

	public IEnumerator ApplyEnum()
	{
		//********
		//	Awake
		//********

		//Activate some GameObjects
		foreach (GameObject goToActivate in m_GameObjectsToActivate)
		{
			goToActivate.SetActive(true);
		}

		//********
		//	Start
		//********

		//Apply first
		DoApply();

		//Takes control of some base variables to calculate transition times when are independent from TimeMultiplier so we can't use FinishTime from animations
		CalculateTransitionTimes();

		//	Transition got ready for next transition (before delay)
		while (RealTime.time < m_animTransitionTriggerTime)
		{
			yield return null;
		}

		// One more frame passes after the trigger deadline before the ready event is raised.
		yield return null;

		if (OnReadyForNextTransitionEvent != null)
		{
			OnReadyForNextTransitionEvent(this);
		}

		//	Transition done (after delay)
		if (m_animTransitionFinishTime >= 0)
		{
			while (RealTime.time < m_animTransitionFinishTime)
			{
				yield return null;
			}
		}
		else
		{
			// wait indefinitely
			while (true)
			{
				// Never completes, so on this branch the step never deactivates its objects or
				// raises OnFinishedEvent.
				yield return RealTime.WaitForSeconds(float.MaxValue);
			}
		}

		//********
		//	Stop
		//********
				
		//	Stop TimeMultiplierUpdatedEvent register
		if (m_transitionType == ETransitionType.animated)
		{
			// Unregisters the handler added in DoApply once the step is done.
			GameManager.Instance.onTimeMultiplierUpdatedEvent -= UpdateTransitionTimes;
		}

		//Deactivate some GameObjects
		foreach (GameObject goToDectivate in m_GameObjectsToDeactivate)
		{
			goToDectivate.SetActive(false);
		}

		if (OnFinishedEvent != null)
		{
			OnFinishedEvent(this);
		}
	}

	public void Stop()
	{
		// Halts playback only; it does not end a running ApplyEnum or raise either event.
		if (m_transitionType == ETransitionType.animated)
		{
			if (m_animation.isPlaying == true)
			{
				m_animation.Stop();
			}
		}
		else if (m_transitionType == ETransitionType.transitioner)
		{
		}
		else if (m_transitionType == ETransitionType.tweened)
		{
			if (m_iTween != null)
			{
				m_iTween.Dispose();
				// Cleared after disposal so a second Stop does nothing.
				m_iTween = null;
			}
		}
	}

	#endregion Coroutines
}
