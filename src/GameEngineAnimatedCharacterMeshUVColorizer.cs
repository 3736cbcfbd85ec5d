using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colours the named parts of a character (Pants, Socks, Shirt, Headband). The colour table is one
/// texture shared by every character: each part has a colour per colour index. ModifyColor writes a
/// colour into the table, ApplyTexture makes the written colours visible, and Colorize points a part
/// of this character at one colour index of the table.
/// </summary>
public class GameEngineAnimatedCharacterMeshUVColorizer : MonoBehaviour
{
	static readonly string[] partNames = { "Pants", "Socks", "Shirt", "Headband" };

	// The shared table: written colours and the ones applied to the texture.
	static readonly Dictionary<int, Color> written = new Dictionary<int, Color>();
	static readonly Dictionary<int, Color> applied = new Dictionary<int, Color>();

	// The colour index each part of this character shows (0 until Colorize points it elsewhere).
	readonly int[] partColorIndex = new int[partNames.Length];

	public int GetPartIndex(string partName)
	{
		return System.Array.IndexOf(partNames, partName);
	}

	/// <summary>
	/// With applyNow the texture is applied at once (the team editor's live colour change).
	/// </summary>
	public void ModifyColor(int partIndex, int colorIndex, Color color, bool applyNow = false)
	{
		written[Key(partIndex, colorIndex)] = color;
		if (applyNow)
		{
			ApplyTexture();
		}
	}

	public void ApplyTexture()
	{
		foreach (KeyValuePair<int, Color> entry in written)
		{
			applied[entry.Key] = entry.Value;
		}
		for (int partIndex = 0; partIndex < partNames.Length; partIndex++)
		{
			Colorize(partIndex, partColorIndex[partIndex]);
		}
	}

	public void Colorize(int partIndex, int colorIndex)
	{
		Color color;
		partColorIndex[partIndex] = colorIndex;
		Renderer part = PartRenderer(partIndex);
		if (part != null && applied.TryGetValue(Key(partIndex, colorIndex), out color))
		{
			part.material.color = color;
		}
	}

	// A child named after the part, if the model has one.
	Renderer PartRenderer(int partIndex)
	{
		Transform child = transform.Find(partNames[partIndex]);
		return child != null ? child.GetComponent<Renderer>() : null;
	}

	static int Key(int partIndex, int colorIndex)
	{
		return partIndex * 100 + colorIndex;
	}
}
