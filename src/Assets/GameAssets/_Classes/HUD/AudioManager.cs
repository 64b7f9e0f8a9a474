using UnityEngine;
using UnityEngine.Audio;

// The music and sound effects switches (kept in the save), applied to the audio mixer; sound effects pause with the game.
public class AudioManager : MonoSingleton<AudioManager>
{
	private const float c_mutedVolume = -80f;

	[SerializeField]
	private AudioMixer m_mixer;

	[SaveData]
	private bool m_musicMuted;

	[SaveData]
	private bool m_sfxMuted;

	private bool m_sfxPaused;

	public bool GetMusicMuteStatus()
	{
		return m_musicMuted;
	}

	public bool GetSFXMuteStatus()
	{
		return m_sfxMuted;
	}

	public void ToggleMusic()
	{
		m_musicMuted = !m_musicMuted;
		RefreshMute();
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
	}

	public void ToggleSFX()
	{
		m_sfxMuted = !m_sfxMuted;
		RefreshMute();
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
	}

	public void PauseSFX()
	{
		m_sfxPaused = true;
		RefreshMute();
	}

	public void UnpauseSFX()
	{
		m_sfxPaused = false;
		RefreshMute();
	}

	public void RefreshMute()
	{
		m_mixer.SetFloat("MusicVolume", m_musicMuted ? c_mutedVolume : 0f);
		m_mixer.SetFloat("SFXVolume", m_sfxMuted || m_sfxPaused ? c_mutedVolume : 0f);
	}
}
