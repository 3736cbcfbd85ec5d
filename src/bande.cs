/*
 * Scrolls the shared material's texture vertically from offset 0 to 0.5 and back, alternating
 * direction, each scroll taking scrollTime seconds. Between scrolls it waits timeBetweenScroll
 * seconds of unscaled time. Because it edits sharedMaterial, every renderer that uses that
 * material scrolls too.
 */
using UnityEngine;

public class Bande : MonoBehaviour {
	public bool scroll;
	public float timeBetweenScroll = 3;
	public float scrollTime = 1;
	public Material material;
	float timeUntilScroll = 1;

	public float offsetY;
	public bool scrollDown;

	// Use this for initialization
	void Start () {
		offsetY = 0;
		material = GetComponent<MeshRenderer>().sharedMaterial;
		scrollDown = true;
	}
	
	// Update is called once per frame
	public void Update () {
		if (scroll) {
			if (scrollDown) {
				offsetY += UnityEngine.Time.deltaTime / scrollTime;
				if (offsetY > 0.5f) {
					offsetY = 0.5f;
				}

				material.mainTextureOffset = new Vector2(0, offsetY);
				 
				// Exact equality holds here because the value was just clamped to exactly 0.5.
				if (offsetY == 0.5f) {
					scrollDown = false;
					scroll = false;
				} 
			}
			else {
				offsetY -= UnityEngine.Time.deltaTime / scrollTime;
				if (offsetY < 0) {
					offsetY = 0;
				}

				material.mainTextureOffset = new Vector2(0, offsetY);

				if (offsetY == 0) {
					scrollDown = true;
					scroll = false;
				}
			}
		}
		else {
			// Unscaled time keeps the wait going while the game is paused.
			timeUntilScroll -= UnityEngine.Time.unscaledDeltaTime;
			if (timeUntilScroll < 0) {
				timeUntilScroll = timeBetweenScroll;
				scroll = true;
			}
		}

	}

}
