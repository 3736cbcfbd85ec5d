/*
 * Checks Recorder's record and playback of transforms. Each test resets the engine, registers
 * transforms with record flags, records one sample per frame with Record followed by
 * RecordNextFrame, and then seeks through playback to check which properties come back.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Flags = RecordObject.RecordFlags;

public class RecorderTests
{
	static Recorder NewRecorder()
	{
		// Engine.Reset runs before the recorder object is created, so each test works on a reset
		// engine.
		Engine.Reset();
		return new GameObject("Recorder").AddComponent<Recorder>();
	}

	/// <summary>
	/// x is used both as position and as yaw in degrees, so frame i can be recognised by position.x
	/// and rotation y both equal to i.
	/// </summary>
	static void Set(Transform t, float x, bool active, float scale)
	{
		t.position = new Vector3(x, 0, 0);
		t.rotation = Quaternion.Euler(0, x, 0);
		t.gameObject.SetActive(active);
		t.localScale = Vector3.one * scale;
	}

	static void RecordFrame(Recorder recorder, float x)
	{
		// Records a sample for time x with a 1/60 second delta, then moves on to the next frame.
		recorder.Record(x, 1 / 60f);
		recorder.RecordNextFrame();
	}

	/// <summary>
	/// Frame 1 of three was recorded with the flagged object inactive at scale 2. The plain object,
	/// with default flags, keeps the inactive state and scale 7 set after SaveObjects.
	/// </summary>
	[Fact]
	public void PlaysBackPositionRotationActiveStateAndScaleOfFlaggedObjects()
	{
		Recorder recorder = NewRecorder();
		Transform flagged = new GameObject("Arrow").transform;
		Transform plain = new GameObject("Shadow").transform;
		recorder.AddObject(flagged, Flags.RecordPosition | Flags.RecordRotation | Flags.RecordActive | Flags.RecordScale);
		recorder.AddObject(plain, Flags.RecordDefaults);
		for (int i = 0; i < 3; i++) {
			Set(flagged, i, i != 1, i + 1);
			Set(plain, i, true, 1);
			RecordFrame(recorder, i);
		}
		recorder.SaveObjects();
		plain.gameObject.SetActive(false);
		plain.localScale = Vector3.one * 7;

		recorder.PlaybackSeek(1);
		Assert.Equal(1f, flagged.position.x, 3);
		Assert.Equal(1f, flagged.rotation.eulerAngles.y, 1);
		Assert.False(flagged.gameObject.activeSelf);
		Assert.Equal(2f, flagged.localScale.x, 3);
		Assert.False(plain.gameObject.activeSelf); // not flagged: active state and scale are left alone
		Assert.Equal(7f, plain.localScale.x, 3);

		recorder.PlaybackNext();
		Assert.True(flagged.gameObject.activeSelf);
		Assert.Equal(3f, flagged.localScale.x, 3);

		// RestoreObjects brings back the values saved by SaveObjects, i.e. frame 2's x 2, active,
		// scale 3.
		recorder.RestoreObjects();
		Assert.Equal(2f, flagged.position.x, 3);
		Assert.True(flagged.gameObject.activeSelf);
		Assert.Equal(3f, flagged.localScale.x, 3);
	}

	/// <summary>
	/// Recording Defs.recordFrames + 5 frames overwrites the first five. After normalizing, rewind
	/// lands on frame 5 (x 5, scale 5, inactive since 5 is odd), and seeking past the end gives the
	/// last frame.
	/// </summary>
	[Fact]
	public void WrappedBufferPlaysBackFromTheOldestFrame()
	{
		Recorder recorder = NewRecorder();
		Transform ball = new GameObject("Ball").transform;
		recorder.AddObject(ball, Flags.RecordPosition | Flags.RecordActive | Flags.RecordScale);
		int frames = Defs.recordFrames + 5;
		for (int i = 0; i < frames; i++) {
			Set(ball, i, i % 2 == 0, i);
			RecordFrame(recorder, i);
		}
		recorder.PlaybackNormalize();
		recorder.PlaybackRewind();
		Assert.Equal(5f, ball.position.x, 3);
		Assert.Equal(5f, ball.localScale.x, 3);
		Assert.False(ball.gameObject.activeSelf);
		recorder.PlaybackSeek(recorder.PlaybackSize() + 1);
		Assert.Equal(frames - 1, ball.position.x, 3);
	}
}
