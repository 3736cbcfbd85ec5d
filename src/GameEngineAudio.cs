using UnityEngine;

/// <summary>
/// Background music and menu click sounds, and the mute option kept in storage.
/// </summary>
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio>
{
	const string kMuteStorageKey = "MuteAllAudio";

	/// <summary>
	/// The listener of the current scene (the match sets the one on its game object).
	/// </summary>
	public AudioListener audioListener;

	AudioSource audioSourceBackground_;
	AudioSource audioSourceEffects_;

	/// <summary>
	/// Plays the music; menus set its clip and volume.
	/// </summary>
	public AudioSource audioSourceBackground
	{
		get
		{
			if (audioSourceBackground_ == null)
			{
				audioSourceBackground_ = CreateAudioSource(true);
			}
			return audioSourceBackground_;
		}
	}

	AudioSource audioSourceEffects
	{
		get
		{
			if (audioSourceEffects_ == null)
			{
				audioSourceEffects_ = CreateAudioSource(false);
			}
			return audioSourceEffects_;
		}
	}

	AudioSource CreateAudioSource(bool loop)
	{
		AudioSource audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.loop = loop;
		audioSource.playOnAwake = false;
		audioSource.mute = muteAllAudio;
		return audioSource;
	}

	/// <summary>
	/// Silences the music, the clicks and, through the listener volume, every other sound of the game.
	/// </summary>
	public bool muteAllAudio
	{
		get
		{
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool(kMuteStorageKey, false);
		}
		set
		{
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool(kMuteStorageKey, value);
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
			ApplyMute();
		}
	}

	void ApplyMute()
	{
		bool mute = muteAllAudio;
		audioSourceBackground.mute = mute;
		audioSourceEffects.mute = mute;
		AudioListener.volume = mute ? 0.0f : 1.0f;
	}

	void Start()
	{
		ApplyMute();
	}

	public void PlayBackgroundMusic()
	{
		if (muteAllAudio)
		{
			return;
		}
		audioSourceBackground.Play();
	}

	public void StopBackgroundMusic()
	{
		audioSourceBackground.Stop();
	}

	/// <summary>
	/// Plays the menu manager's button click sound. Callers pass true only on confirm/start
	/// actions; both play the same click here.
	/// </summary>
	public void Click(bool confirm = false)
	{
		GameObject menuManagerObject = GameObject.Find("MenuManager");
		if (menuManagerObject == null)
		{
			return;
		}
		MenuManager menuManager = menuManagerObject.GetComponent<MenuManager>();
		if (menuManager != null)
		{
			menuManager.PlayButtonClickSound(null);
		}
	}

	/// <summary>
	/// Plays a clip once over the music; nothing while muted or without a clip.
	/// </summary>
	public void PlayOneShot(AudioClip clip, bool confirm)
	{
		if (clip == null || muteAllAudio)
		{
			return;
		}
		audioSourceEffects.PlayOneShot(clip);
	}
}
