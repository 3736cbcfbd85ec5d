using UnityEngine;

/// <summary>
/// Small maths helpers of the engine layer.
/// </summary>
public static class GameEngineMath
{
	/// <summary>
	/// True with the given chance in percent: 0 or less is never, 100 or more is always.
	/// </summary>
	public static bool GetRandomBool(int percent)
	{
		return Random.Range(0, 100) < percent;
	}

	/// <summary>
	/// Clamps value to [sourceMin, sourceMax] and maps it inverted onto the target range:
	/// sourceMin gives targetMax, sourceMax gives targetMin, linear in between.
	/// </summary>
	public static float ScaleValueInvertedWithSourceClamped(float value, float sourceMin, float sourceMax, float targetMax, float targetMin)
	{
		float t = Mathf.Clamp01((value - sourceMin) / (sourceMax - sourceMin));
		return targetMax + (targetMin - targetMax) * t;
	}
}
