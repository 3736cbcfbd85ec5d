using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI graphic that draws its own shape. InitCorners maps screen positions into the shape's mesh space:
/// mesh = screen * ScreenScale.x + BottomLeft.
/// </summary>
public class GameEngineUIShape : MaskableGraphic
{
	/// <summary>
	/// Mesh units per screen pixel (the inverse of the canvas scale).
	/// </summary>
	protected Vector2 ScreenScale = Vector2.one;

	/// <summary>
	/// Where the screen's bottom-left corner lies in the mesh space.
	/// </summary>
	protected Vector2 BottomLeft = Vector2.zero;

	protected void InitCorners()
	{
		float scale = 1f;
		for (Transform t = transform.parent; t != null; t = t.parent) {
			Canvas canvas = t.GetComponent<Canvas>();
			if (canvas != null) {
				scale = canvas.scaleFactor;
				break;
			}
		}
		ScreenScale = new Vector2(1f / scale, 1f / scale);
		Vector2 position = transform.position;
		BottomLeft = position * -ScreenScale.x;
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		InitCorners();
		vh.Clear();
	}
}
