using UnityEngine;

/// <summary>
/// One court under "Locations": no 1 is the normal court, 2 the graveyard. Its sprite renderer is the
/// court; the game switches on the chosen court's FieldObjects and takes its baskets and camera.
/// </summary>
public class Location : MonoBehaviour
{
	public int no;
	public GameObject FieldObjects;
	public GameObject BasketLeft;
	public GameObject BasketRight;
	// The court's own camera; null keeps the game's main camera.
	public new Camera camera;
}
