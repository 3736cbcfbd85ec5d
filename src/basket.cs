using UnityEngine;

/// <summary>
/// Swings the basket top as a decaying sine around z, driven by ring, board, goal and hanging
/// events.
/// </summary>
public class Basket : MonoBehaviour {
	public Transform basketTop;
	public Transform ring;

	public float amplitude;
	float angle;
	float maxAmplitude;
	bool hanging;

	// Use this for initialization
	void Start () {
		amplitude = 0;
		maxAmplitude = 3f;
		angle = 0;
	}
	
	// Update is called once per frame
	public void FixedUpdate () {
		if (Game.playbackModeActive) {
			return;
		}
		float deltaTimeFactor = Game.deltaTimeFactor;

		if (!hanging) {
			if (amplitude <= 0) {
				amplitude = 0;
			}
			else {
				amplitude -= 0.1f * deltaTimeFactor;
			}
		}

		// Tilt angle in degrees is sin(angle) × amplitude, and amplitude falls by 0.1 per step
		// times deltaTimeFactor.
		float newZ = Mathf.Sin(angle) * amplitude;
		
		// While hanging the swing is frozen and does not decay.
		if (!hanging) {
			angle += 0.5f * deltaTimeFactor;
		}
		basketTop.localRotation = Quaternion.Euler(basketTop.localRotation.eulerAngles.x, basketTop.localRotation.eulerAngles.y, newZ);
	}

	// called when ball was just over it
	public void RingHit(Ball ball) {
		float value = ball.speed * 0.75f;

		// A near-still basket restarts its phase so the swing starts from upright.
		if (amplitude < 0.1f) {
			angle = 0;
		}

		// no lower amp
		if (value > amplitude) {
			amplitude = value;
		}
		// more amp on repeating bounces
		else {
			amplitude += 0.1f;
		}

		amplitude = Mathf.Clamp(amplitude, 0, maxAmplitude);
	}

	// called when ball hits board
	public void BoardHit(Ball ball) {
		float value = ball.speed * 0.25f;
		
		if (amplitude < 0.1f) {
			// Board hits start at phase PI so they swing the opposite way to ring hits.
			angle = Mathf.PI;
		}

		// no lower amp
		if (value > amplitude) {
			amplitude = value;
		}
		// more amp on repeating bounces
		else {
			amplitude += 0.1f;
		}
		
		amplitude = Mathf.Clamp(amplitude, 0, maxAmplitude);		
	}

	public void MoveNet() {
		if (amplitude < 2.5f) {
			amplitude = 2.5f;
			angle = 59.4f * Mathf.Deg2Rad;
		}
	}

	public void DunkRing() {
		angle = 0;
		amplitude = 3;
	}

	public void HangingOnRing() {
		float deltaTimeFactor = Game.deltaTimeFactor;
		if (amplitude < 2) {
			angle = 0;
		}
		// Amplitude 4 is above the clamp of 3 used by hits, so hanging tilts further.
		amplitude = 4;
		if (angle < Mathf.PI / 2) {
			angle += 1 * deltaTimeFactor;
		}
		hanging = true;
	}

	public void LetGoRing() {
		hanging = false;
	}
}
