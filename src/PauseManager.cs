/*
 * PauseManager controls Unity's global time scale for pausing and slow motion. It pauses
 * automatically when a mission completes or fails. It keeps a short real-time input delay after a
 * resume.
 */
using System;
using UnityEngine;

public class PauseManager : MonoSingleton<PauseManager>
{
	private float m_resumeTimer;

	private float m_inputX;

	private float m_inputY;

	[Range(0f, 1f)]
	[SerializeField]
	private float m_slowMotion = 0.2f;

	private float m_resumeDelay = 0.2f;

	private float m_fixedTimeFactor;

	public bool IsPaused
	{
		get;
		private set;
	}

	private void Start()
	{
		MissionHandler.OnMissionCompleted += delegate
		{
			this.SetPauseStatus(true);
		};
		MissionHandler.OnMissionFailed += delegate
		{
			this.SetPauseStatus(true);
		};
		this.ResetResumeTimer();
		// Keeps the original physics step so slow motion can scale it and restore it.
		this.m_fixedTimeFactor = Time.fixedDeltaTime;
	}

	public void SetCameraMovementStatus(bool status)
	{
		this.SetSlowMotion(status);
	}

	public void SetPauseStatus(bool isPaused)
	{
		// This only switches timeScale; it does not restore fixedDeltaTime from slow motion.
		Time.timeScale = ((!isPaused) ? 1f : 0f);
		this.IsPaused = isPaused;
	}

	/// <summary>
	/// Clears the flag and restarts the input delay but leaves Time.timeScale untouched.
	/// </summary>
	public void Resume()
	{
		this.ResetResumeTimer();
		this.IsPaused = false;
	}

	public void SetSlowMotion(bool isTimeSlowed)
	{
		if (this.IsPaused)
		{
			return;
		}
		// Ignored while paused, so slow motion cannot undo a pause. fixedDeltaTime is scaled with
		// timeScale to keep physics steps per real second steady: with 0.2 and a 0.02 step, the
		// step becomes 0.004.
		if (isTimeSlowed)
		{
			Time.timeScale = this.m_slowMotion;
			Time.fixedDeltaTime = this.m_slowMotion * this.m_fixedTimeFactor;
		}
		else
		{
			Time.timeScale = 1f;
			Time.fixedDeltaTime = this.m_fixedTimeFactor;
		}
	}

	private void ResetResumeTimer()
	{
		this.m_resumeTimer = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// True for 0.2 real seconds after Start or Resume, measured on unscaled time so it works while
	/// paused.
	/// </summary>
	public bool InInputDelay()
	{
		return Time.realtimeSinceStartup - this.m_resumeTimer < this.m_resumeDelay;
	}
}
