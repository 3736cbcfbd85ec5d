using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The replay: OnPlayback(true) stops the game and plays the Recorder's last seconds back frame by
/// frame at their recorded pace, with their sounds; rewind and seek move in the recording.
/// OnPlayback(false) restores the live game where it was.
/// </summary>
public class MenuRecord : Menu
{
	public Slider sliderPosition;
	public Text labelTime;

	bool playing;
	float frameDelay;

	public void OnPlayback(bool on)
	{
		Game game = GameObject.Find("Game").GetComponent<Game>();
		Recorder recorder = Game.recorder;
		if (on)
		{
			Game.SetPause(true);
			game.OnPlayback(true);
			recorder.playbackMode = true;
			recorder.PlaybackNormalize();
			recorder.PlaybackRewind();
			playing = true;
			frameDelay = 0;
		}
		else
		{
			playing = false;
			recorder.PlaybackStopAllAudioClips();
			recorder.playbackMode = false;
			game.OnPlayback(false);
			recorder.Reset();
		}
		ShowPosition();
	}

	public override void Update()
	{
		base.Update();
		Recorder recorder = Game.recorder;
		if (!playing || recorder == null || !recorder.playbackMode)
		{
			return;
		}
		// The game is paused, so the replay keeps its pace in real time.
		frameDelay -= Time.unscaledDeltaTime;
		while (playing && frameDelay <= 0)
		{
			float delay;
			if (recorder.PlaybackGetDelayOfFrame(out delay))
			{
				playing = false;
			}
			else
			{
				recorder.PlaybackNext(true);
				frameDelay += Mathf.Max(delay, 0.001f);
			}
		}
		ShowPosition();
	}

	public void OnRewindClicked()
	{
		Game.recorder.PlaybackRewind();
		playing = true;
		frameDelay = 0;
		ShowPosition();
	}

	public void OnPlayPauseClicked()
	{
		playing = !playing;
	}

	/// <summary>
	/// Jumps to a point of the recording, 0 the start and 1 the end.
	/// </summary>
	public void OnSeek(float position)
	{
		Recorder recorder = Game.recorder;
		recorder.PlaybackSeek((int)(Mathf.Clamp01(position) * recorder.PlaybackSize()));
		ShowPosition();
	}

	void ShowPosition()
	{
		Recorder recorder = Game.recorder;
		int size = Mathf.Max(1, recorder.PlaybackSize());
		sliderPosition.value = (float)recorder.PlaybackPosition() / size;
		float time = recorder.PlaybackGameTime();
		labelTime.text = string.Format("{0}:{1:00}", (int)time / 3600, (int)time % 3600 / 60);
	}
}
