using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mesh building for UI shapes.
/// </summary>
public static class GameEngineUIVertexHelper
{
	/// <summary>
	/// Adds a line from positions[0] to positions[1] as a quad of the given width (two triangles).
	/// </summary>
	public static void DrawLine(VertexHelper vh, List<Vector2> positions, float width, Color color)
	{
		Vector2 from = positions[0];
		Vector2 to = positions[1];
		Vector2 direction = (to - from).normalized;
		Vector2 side = new Vector2(-direction.y, direction.x) * (width * 0.5f);
		int start = vh.currentVertCount;
		vh.AddVert(from + side, color, Vector2.zero);
		vh.AddVert(from - side, color, Vector2.zero);
		vh.AddVert(to - side, color, Vector2.zero);
		vh.AddVert(to + side, color, Vector2.zero);
		vh.AddTriangle(start, start + 1, start + 2);
		vh.AddTriangle(start + 2, start + 3, start);
	}
}
