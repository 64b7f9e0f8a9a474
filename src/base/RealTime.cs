using System.Collections;
using UnityEngine;

// Unscaled time, for what runs while the game is paused (Time.timeScale 0).
public static class RealTime
{
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	public static IEnumerator WaitForSeconds(float seconds)
	{
		float end = time + seconds;
		while (time < end)
		{
			yield return null;
		}
	}
}
