// Stand-in for Mathfx, the community interpolation helpers (Unify wiki) the scripts call as Mathfx.*.
// Values outside 0..1 are clamped, as AcceleratorInput and PinguHandler pass unbounded ratios.
using System;

public static class Mathfx
{
	static float Lerp(float start, float end, float t) { return start + (end - start) * t; }
	static float Clamp01(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }

	// Smoothstep lerp: start at 0, end at 1, flat at both ends.
	public static float Hermite(float start, float end, float value)
	{
		float t = Clamp01(value);
		return Lerp(start, end, t * t * (3f - 2f * t));
	}

	// Ease in by cosine: start at 0, end at 1, slow at the start.
	public static float Coserp(float start, float end, float value)
	{
		return Lerp(start, end, 1f - (float)Math.Cos(Clamp01(value) * Math.PI * 0.5));
	}

	// Coserp's mirror: the curve falls from its top at 0 (flat there) to its bottom at 1 and stays
	// there past 1. PinguHandler's InverseCoserp(0, 1, angle/range) gives 1 on the sweet spot and 0
	// at the end of the range.
	public static float InverseCoserp(float start, float end, float value)
	{
		return Lerp(start, end, (float)Math.Cos(Clamp01(value) * Math.PI * 0.5));
	}
}
