/*
 * Floats and tilts a logo around a point near the top-left of its parent canvas.
 */
using UnityEngine;

public class MenuLogo : MonoBehaviour
{
		private Vector3 orgPos;
		private float scaleFactor;

		void Start ()
		{
				this.scaleFactor = this.transform.parent.GetComponent<Canvas>().scaleFactor;
				// Base point is 250 scaled pixels from the left and 200 below the top, computed
				// once.
				this.orgPos = new Vector3 (250f * this.scaleFactor, Screen.height - 200f * this.scaleFactor, 0);
		}

		void Update ()
		{
				// X swings ±50 and Y ±40 scaled pixels at different rates, and the tilt swings ±20
				// degrees.
				this.transform.position = new Vector3 (this.orgPos.x + Mathf.Sin (Time.timeSinceLevelLoad * 3) * 50f * this.scaleFactor, this.orgPos.y + Mathf.Cos (Time.timeSinceLevelLoad * 4) * 40f * this.scaleFactor, this.orgPos.z);
				this.transform.localEulerAngles = new Vector3 (0, 0, Mathf.Sin (Time.timeSinceLevelLoad * 2.5f) * 20);
		}
}
