/*
 * Drives the camera in one of two modes. TransformTo eases it toward a target transform, and
 * Follow drifts it toward a point derived from a tracked object, stopping at boundary markers
 * already in view. Starting either mode clears the other, and Reset clears both and restores the
 * base position and rotation. Shake runs a coroutine that rolls the camera about z.
 */
using UnityEngine;
using System.Collections;
using Rewired;

public class CameraMove : MonoBehaviour
{
	public GameObject follow;
	public GameObject maxLeft, maxRight, maxBottom, maxTop;

	public Transform transformTo;
	float transformTimer;
	float transformSpeedFactor;
	float shiftX;
	float camY, camZ;
	public Vector3 basePos;
	Quaternion orgRotation;
	// Use this for initialization
	void Awake()
	{
		orgRotation = transform.rotation;
	}

	public void Reset() {
		follow = null;
		transformTo = null;
        transform.position = basePos;
        transform.rotation = orgRotation;
    }

	public void TransformTo(Transform transformToCam, float initTimer = 0, float speedFactor = 1) {
        transformTo = transformToCam;
		transformTimer = initTimer;
		transformSpeedFactor = speedFactor;
		follow = null;
	}

	public void Follow(GameObject go, float shiftXpar, float camHeight, float camDistance) {
		follow = go;
		shiftX = shiftXpar;
        camY = camHeight;
        camZ = camDistance;
		transformTo = null;
	}
	
	void Update() {
		float deltaTimeFactor = Game.deltaTimeFactor;

		if (transformTo != null) {
			// The lerp factor 0.05 × transformTimer grows every frame, so the approach speeds up;
			// Lerp clamps t at 1, so once transformTimer reaches 20 the camera snaps onto the
			// target.
			transform.position = Vector3.Lerp(transform.position, transformTo.position, 0.05f * transformTimer);
			transform.rotation = Quaternion.Lerp(transform.rotation, transformTo.rotation, 0.04f * transformTimer);
			transformTimer += 0.02f * transformSpeedFactor * deltaTimeFactor;
		}
		else {
			var wantedForward = Vector3.zero;
			if (follow != null) {
				float vecX = follow.transform.position.x;
				float vecY = follow.transform.position.y;
				
				if (vecY < 0) { vecY = 0; }
				
				// The target is 0.9 of the object's x, camY plus half its height, and camZ plus
				// 0.7 of its z; subtracting the current position gives the offset still to travel.
				wantedForward = new Vector3(vecX * 0.9f, camY + vecY * 0.5f, camZ + (follow.transform.position.z) * 0.7f)
					- new Vector3(transform.position.x, transform.position.y, transform.position.z);
				
				wantedForward.x += shiftX;
				
				var planes = GeometryUtility.CalculateFrustumPlanes(GetComponent<Camera>());

				// If a boundary marker is already inside the view frustum, movement further toward
				// that side is cancelled.
				if (wantedForward.x < 0 && GeometryUtility.TestPlanesAABB(planes, maxLeft.GetComponent<Renderer>().bounds)) {
					wantedForward.x = 0;
				}
				else if (wantedForward.x > 0 && GeometryUtility.TestPlanesAABB(planes, maxRight.GetComponent<Renderer>().bounds)) {
					wantedForward.x = 0;
				}

				if (wantedForward.z < 0 && GeometryUtility.TestPlanesAABB(planes, maxBottom.GetComponent<Renderer>().bounds)) {
					wantedForward.z = 0;
				}

				if (wantedForward.z > 0 && GeometryUtility.TestPlanesAABB(planes, maxTop.GetComponent<Renderer>().bounds)) {
					wantedForward.z = 0;
				}

				// A dead zone of sqrMagnitude 0.05 (about 0.22 units) stops jitter; beyond it, the
				// camera closes 2% of the offset per frame, scaled by deltaTimeFactor.
				if (wantedForward.sqrMagnitude > 0.05f) {
					wantedForward *= 0.02f * deltaTimeFactor;
					transform.position += wantedForward;
				}

				transform.rotation = Quaternion.Lerp(transform.rotation, orgRotation, 0.02f * deltaTimeFactor);
			}
		}
	}


	
	public void Shake(float duration) {
		StartCoroutine(ShakeCoRoutine(duration));
	}

	public IEnumerator ShakeCoRoutine(float duration) {		
		var origRotation = transform.rotation.eulerAngles.z;
		var shake = 0f;

		var remain = duration;
		while (remain > 0) {
			remain -= Game.deltaTime;
			shake += 0.5f * Game.deltaTimeFactor;
			// The roll amplitude of 3° falls linearly with the fraction of time remaining;
			// afterwards the original z angle is restored.
			transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, Mathf.Sin(shake) * (3 * remain / duration));
			yield return null;
		}
		transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, origRotation);
	}
}
