using UnityEngine;
using System.Collections.Generic;

public class RecordObject
{
	// bits for recording flags
	public enum RecordFlags
	{
		RecordNone = 0,
		RecordPosition = 1,
		RecordRotation = 2,
		SavePhysics = 4,
		RecordEnabled = 8,
		RecordSpriteRendererActive = 16,
		RecordActive = 32,
		RecordScale = 64,

		/// <summary>
		/// Position and rotation together (1 | 2).
		/// </summary>
		RecordDefaults = 3,
	}

	// record flags
	public RecordFlags recordFlags;

	// transform that we record
	public Transform transform;

	// recorded enabled state of the sprite renderer in each frame
	public bool[] spriteRendererActive;

	// saved iniital position
	public Vector3 savedPosition;
	// saved initial rotation
	public Quaternion savedRotation;
	// saved initial physics speed
	public Vector3 savedPhysicsVelocity;
	// saved initial physics angular speed
	public Vector3 savedPhysicsAngularVelocity;
	
	// recorded object is active
	public bool active;
	// recorded active state in each frame (RecordActive)
	public bool[] activeInFrame;
	// recorded local scale in each frame (RecordScale) and the saved initial scale
	public Vector3[] scale;
	public Vector3 savedScale;
	
	// sprite renderer whose enabled state we record
	public SpriteRenderer spriteRenderer;

	// records positions in each frame
	public Vector3[] position = new Vector3[Defs.recordFrames];
	// record rotations in each frame
	public Quaternion[] rotation = new Quaternion[Defs.recordFrames];
}

public class Recorder : MonoBehaviour
{
	public List<RecordObject> objects;
	/// <summary>
	/// Per-frame sound to play, indexed like the position arrays; null means no sound in that
	/// frame.
	/// </summary>
	AudioSource[] audio = new AudioSource[Defs.recordFrames];
	float[] audioVolume = new float[Defs.recordFrames];
	public List<AudioSource> audioSources;

    public bool record;
	
	// real time when each frame has been recorded
	float[] time = new float[Defs.recordFrames];
	// delta time since last frame
	float[] frameTime = new float[Defs.recordFrames];
	
	// write position in recording buffer if mode = record and position in playback buffer if mode = playback
	public int writePos;
	// separate read position for playback when playback and record from the same recording runs
	public int readPos;
	// size of recording buffer
	public int size;
	// shows that we wrapped the end of recording buffer and are now adding data to the begin
	public bool wrapped;
	// shows that we playing back from recording buffer
	public bool playbackMode;
    // delta time of last frame
    public float lastDeltaTime;

	void Awake()
	{
		objects = new List<RecordObject>();
		audioSources = new List<AudioSource>();
		Reset();
	}
	
	public void RecordAudioClip(AudioClip audioClip, float volume = 1.0f)
	{
		// Silent or missing clips are not recorded.
		if(audioClip == null || volume == 0.0f) {
			return;
		}
		// One AudioSource per distinct clip is reused; only the latest clip recorded in a frame is
		// kept.
		foreach(AudioSource source in audioSources) {
			if(source.clip == audioClip) {
				audio[writePos] = source;
				audioVolume[writePos] = volume;
				return;
			}
		}
		// Sources are added to this object and kept for later playback.
		AudioSource newSource = gameObject.AddComponent<AudioSource>();
		newSource.clip = audioClip;
		newSource.playOnAwake = false;
		newSource.loop = false;
		audioSources.Add(newSource);
		audio[writePos] = newSource;
		audioVolume[writePos] = volume;
	}
	
	// Add object to recording / playback
	public void AddObject(Transform transform, RecordObject.RecordFlags recordFlags = RecordObject.RecordFlags.RecordDefaults)
	{
		RecordObject recordObject = new RecordObject();
		recordObject.transform = transform;
		recordObject.recordFlags = recordFlags;
		
		if((recordFlags & RecordObject.RecordFlags.RecordSpriteRendererActive) != 0) {
			recordObject.spriteRenderer = transform.GetComponent<SpriteRenderer>();
			if(recordObject.spriteRenderer != null) {
				// The flag has no effect when the object has no SpriteRenderer.
				recordObject.spriteRendererActive = new bool[Defs.recordFrames];
			}
		}
		if((recordFlags & RecordObject.RecordFlags.RecordActive) != 0) {
			recordObject.activeInFrame = new bool[Defs.recordFrames];
		}
		if((recordFlags & RecordObject.RecordFlags.RecordScale) != 0) {
			recordObject.scale = new Vector3[Defs.recordFrames];
		}
		
		objects.Add(recordObject);
	}
	
	// reset recording buffer to the beginning
	public void Reset()
	{
		writePos = 0;		// recording and playback start at the beginning of recording buffer 
		readPos = 0;
		size = Defs.recordFrames;	// recording buffer of specified size
		wrapped = false;	// when recording is at the end of the buffer we wrap to the front and overwrite old data
		lastDeltaTime = 0.0f;
		// Clears stale sound from a previous recording at the first slot.
		audio[writePos] = null;
	}
	
	// record all objects in frame
	public void Record(float gameTime, float deltaTime)
	{
		foreach(RecordObject recordObject in objects) {
			recordObject.position[writePos] = recordObject.transform.position;
			recordObject.rotation[writePos] = recordObject.transform.rotation;
			if(recordObject.spriteRenderer != null) {
				recordObject.spriteRendererActive[writePos] = recordObject.spriteRenderer.enabled;
			}
			if(recordObject.activeInFrame != null) {
				recordObject.activeInFrame[writePos] = recordObject.transform.gameObject.activeSelf;
			}
			if(recordObject.scale != null) {
				recordObject.scale[writePos] = recordObject.transform.localScale;
			}
		}
		
		// record time and frame time
		time[writePos] = gameTime;
		frameTime[writePos] = deltaTime;
	}
	
	// goto next recording buffer position
	public void RecordNextFrame()
	{
		writePos++;
		if(writePos == size) {
			writePos = 0;
			wrapped = true;
		}
		// The new slot may hold sound from an older lap of the ring buffer.
		audio[writePos] = null;
	}
	
	public void PlaybackCurrentAudioFrame()
	{
		if(audio[readPos] != null) {
			audio[readPos].volume = audioVolume[readPos];
			audio[readPos].Play();
		}
	}
	
	// set all objects to parameters of recorded frame at current playback position
	public void PlaybackCurrentFrame()
	{
		foreach(RecordObject recordObject in objects) {
			recordObject.transform.position = recordObject.position[readPos];
			recordObject.transform.rotation = recordObject.rotation[readPos];
			if(recordObject.spriteRenderer != null) {
				recordObject.spriteRenderer.enabled = recordObject.spriteRendererActive[readPos];
			}
			if(recordObject.activeInFrame != null) {
				recordObject.transform.gameObject.SetActive(recordObject.activeInFrame[readPos]);
			}
			if(recordObject.scale != null) {
				recordObject.transform.localScale = recordObject.scale[readPos];
			}
		}
	}

	/// <summary>
	/// Rotates the ring buffer so the oldest frame sits at index 0, letting playback read linearly.
	/// With size 5 and writePos 2, old slots 2,3,4,0,1 become 0..4.
	/// </summary>
	public void PlaybackNormalize()
	{
		if(!wrapped)
			return;

		int startPos = writePos;

		foreach(RecordObject recordObject in objects) {
			Vector3[] newPositions = new Vector3[Defs.recordFrames];
			Quaternion[] newRotations = new Quaternion[Defs.recordFrames];
			bool[] newSpriteRendererActive = null;
			
			if(recordObject.spriteRenderer != null) {
				newSpriteRendererActive = new bool[Defs.recordFrames];
			}

			for(int i = 0; i < size; i++) {
				newPositions[i] = recordObject.position[(startPos + i) % size];
				newRotations[i] = recordObject.rotation[(startPos + i) % size];
				
				if(recordObject.spriteRenderer != null) {
					newSpriteRendererActive[i] = recordObject.spriteRendererActive[(startPos + i) % size];
				}
			}
			
			recordObject.position = newPositions;
			recordObject.rotation = newRotations;
			
			if(recordObject.spriteRenderer != null) {
				recordObject.spriteRendererActive = newSpriteRendererActive;
			}
			recordObject.activeInFrame = Rotated(recordObject.activeInFrame, startPos);
			recordObject.scale = Rotated(recordObject.scale, startPos);
		}

		AudioSource[] newAudio = new AudioSource[Defs.recordFrames];
		float[] newAudioVolume = new float[Defs.recordFrames];
		float[] newTime = new float[Defs.recordFrames];
		float[] newFrameTime = new float[Defs.recordFrames];

		for(int i = 0; i < size; i++) {
			newAudio[i] = audio[(startPos + i) % size];
			newAudioVolume[i] = audioVolume[(startPos + i) % size];
			newTime[i] = time[(startPos + i) % size];
			newFrameTime[i] = frameTime[(startPos + i) % size];
		}
		
		audio = newAudio;
		audioVolume = newAudioVolume;
		time = newTime;
		frameTime = newFrameTime;


		// Marks the last index as the end of playback, matching the wrapped end checks.
		writePos = size - 1;
	}
	
	// the ring buffer array rotated so that startPos becomes index 0 (null stays null)
	T[] Rotated<T>(T[] values, int startPos)
	{
		if(values == null) {
			return null;
		}
		T[] rotated = new T[values.Length];
		for(int i = 0; i < size; i++) {
			rotated[i] = values[(startPos + i) % size];
		}
		return rotated;
	}
	
	// goto previous recording position
	public void PlaybackPrev()
	{
		if(readPos > 0) {
			readPos--;
		}
		PlaybackCurrentFrame();
		PlaybackCurrentAudioFrame();
	}
	
	public void PlaybackStopAllAudioClips()
	{
		foreach(AudioSource source in audioSources) {
			source.Stop();
		}
	}
	
	public void PlaybackMuteAllAudioClips()
	{
		foreach(AudioSource source in audioSources) {
			source.volume = 0.0f;
		}
	}

	/// <summary>
	/// Returns true at the end; otherwise gives the delta time stored for the current frame.
	/// </summary>
	public bool PlaybackGetDelayOfFrame(out float nextTime)
	{
		bool bEnd = false;
		nextTime = 0;
		int nextReadPos = -1;

		if(wrapped) {
			if(readPos < writePos) {
				nextReadPos = readPos + 1;
			} else {
				// end of playback
				bEnd = true;
			}
		} else {
			// Unwrapped, the slot at writePos was never recorded, so playback stops one before it.
			if(readPos < writePos - 1) {
				nextReadPos = readPos + 1;
			} else {
				// end of playback
				bEnd = true;
			}
		}

		if(bEnd) {
			return true;
		}
		nextTime = frameTime[readPos];

		return false;
	}
	
	// goto next recording position, return true on end
	public bool PlaybackNext(bool autoPlayback = false)
	{
		bool bEnd = false;
		if(wrapped) {
			if(readPos < writePos) {
				readPos++;
			} else {
				// end of playback
				bEnd = true;
			}
		} else {
			if(readPos < writePos - 1) {
				readPos++;
			} else {
				// end of playback
				bEnd = true;
			}
		}

		PlaybackCurrentFrame();
		if(autoPlayback) {
			PlaybackCurrentAudioFrame();
		}

		return bEnd;
	}
	
	// get game time of current frame
	public float PlaybackGameTime()
	{
		return time[readPos];
	}
	
	// get game time of specifying frame
	public float PlaybackGameTime(int frame)
	{
		return time[frame];
	}
	
	// goto beginning of playback buffer position
	public void PlaybackRewind()
	{
		readPos = 0;
		PlaybackCurrentFrame();
		PlaybackCurrentAudioFrame();
	}
	
	// set playback position
	public void PlaybackSeek(int position)
	{
		// Seeking past the end is clamped, but negative positions are not.
		if(position > writePos) {
			position = writePos;
		}
		readPos = position;
		PlaybackCurrentFrame();
	}
	
	// get current playback position
	public int PlaybackPosition()
	{
		return readPos;
	}
	
	// get size of playback buffer
	public int PlaybackSize()
	{
		// Reports one less than the written frame count, never below zero.
		int size = writePos - 1;
		if(size < 0) {
			size = 0;
		}
		return size;
	}
	
	// get size of recording buffer
	public int RecordSize()
	{
		int size = 0;
		if(!wrapped) {
			size = writePos - 1;
		} else {
			size = this.size;
		}
		if(size < 0) {
			size = 0;
		}
		return size;
	}

	// save the initial position and rotation (and optionally physics velocities) of the objects that we record
	public void SaveObjects()
	{
		foreach(RecordObject recordObject in objects) {
			recordObject.savedPosition = recordObject.transform.position;
			recordObject.savedRotation = recordObject.transform.rotation;
			recordObject.active = recordObject.transform.gameObject.activeSelf;
			recordObject.savedScale = recordObject.transform.localScale;
			if((recordObject.recordFlags & RecordObject.RecordFlags.SavePhysics) != 0 && recordObject.transform.GetComponent<Rigidbody>()) {
				recordObject.savedPhysicsAngularVelocity = recordObject.transform.GetComponent<Rigidbody>().angularVelocity;
				recordObject.savedPhysicsVelocity = recordObject.transform.GetComponent<Rigidbody>().velocity;
			}
		}
	}

	// restore the previously saved initial position and rotation (and optionally physics velocities) of the objects that we record
	public void RestoreObjects()
	{
		foreach(RecordObject recordObject in objects) {
			recordObject.transform.position = recordObject.savedPosition;
			recordObject.transform.rotation = recordObject.savedRotation;
			if(recordObject.activeInFrame != null) {
				recordObject.transform.gameObject.SetActive(recordObject.active);
			}
			if(recordObject.scale != null) {
				recordObject.transform.localScale = recordObject.savedScale;
			}
			if((recordObject.recordFlags & RecordObject.RecordFlags.SavePhysics) != 0 && recordObject.transform.GetComponent<Rigidbody>()) {
				recordObject.transform.GetComponent<Rigidbody>().angularVelocity = recordObject.savedPhysicsAngularVelocity;
				recordObject.transform.GetComponent<Rigidbody>().velocity = recordObject.savedPhysicsVelocity;
			}
		}
	}
}
