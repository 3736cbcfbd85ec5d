/*
 * Animates a pointing hint that sways sideways and pulses in size. It hides itself once the season
 * manager's GameModeFingerShownNew value is 1, checked at start and on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Finger : MonoBehaviour {

	float start;

	void Start ()
	{
		start = Time.time;
		if (GameEngineSingleton<SeasonManager>.Instance.loadValue (SeasonManager.StorageKey.GameModeFingerShownNew) == 1)
			gameObject.SetActive (false);
	}

	void Update ()
	{
		// The horizontal offset swings ±50 units, one full swing about every 1.57 s.
		GetComponent<RectTransform> ().anchoredPosition = new Vector2 (Mathf.Sin (Time.time * 4) * 50, GetComponent<RectTransform> ().anchoredPosition.y);
		
		float scale = 1 + Mathf.Cos (Time.time * 4) * 0.15f;
		// Cosine gives 0.85 to 1.15, so the clamp flattens the ends to 0.9–1.1.
		scale = Mathf.Clamp (scale, 0.9f, 1.1f);

		GetComponent<RectTransform> ().localScale = new Vector3 (scale, scale, 1);

		if (GameEngineSingleton<SeasonManager>.Instance.loadValue (SeasonManager.StorageKey.GameModeFingerShownNew) == 1)
			gameObject.SetActive (false);
	}
}
