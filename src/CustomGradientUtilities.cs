/*
 * Extension methods that copy a Unity Gradient, mirror its keys, and compare the hues at its two
 * ends.
 */
using UnityEngine;

public static class CustomGradientUtilities {

	/// <summary>
	/// A null input returns a default Gradient instead of throwing.
	/// </summary>
	public static Gradient Clone( this Gradient g ) {
		if ( g == null ) {
			return new Gradient();
		}

		return new Gradient() {
			mode = g.mode,
			alphaKeys = g.alphaKeys,
			colorKeys = g.colorKeys
		};
	}

	/// <summary>
	/// Each key time t becomes 1 - t, so a key at 0.2 moves to 0.8. Mode is carried over through
	/// Clone, and g itself is left untouched.
	/// </summary>
	public static Gradient ReverseToNew( this Gradient g ) {
		GradientAlphaKey[] newAlphaKeys = new GradientAlphaKey[g.alphaKeys.Length];

		for ( int i = 0; i < g.alphaKeys.Length; i++ ) {
			newAlphaKeys[i] = new GradientAlphaKey( g.alphaKeys[i].alpha, 1f - g.alphaKeys[i].time );
		}

		GradientColorKey[] newColorKeys = new GradientColorKey[g.colorKeys.Length];

		for ( int i = 0; i < g.colorKeys.Length; i++ ) {
			newColorKeys[i] = new GradientColorKey( g.colorKeys[i].color, 1f - g.colorKeys[i].time );
		}

		Gradient newGradient = g.Clone();
		newGradient.SetKeys( newColorKeys, newAlphaKeys );

		return newGradient;
	}

	/// <summary>
	/// Same mirroring as ReverseToNew, but it writes the keys back into g in place.
	/// </summary>
	public static void Reverse( this Gradient g ) {
		GradientAlphaKey[] newAlphaKeys = new GradientAlphaKey[g.alphaKeys.Length];

		for ( int i = 0; i < g.alphaKeys.Length; i++ ) {
			newAlphaKeys[i] = new GradientAlphaKey( g.alphaKeys[i].alpha, 1f - g.alphaKeys[i].time );
		}

		GradientColorKey[] newColorKeys = new GradientColorKey[g.colorKeys.Length];

		for ( int i = 0; i < g.colorKeys.Length; i++ ) {
			newColorKeys[i] = new GradientColorKey( g.colorKeys[i].color, 1f - g.colorKeys[i].time );
		}

		g.SetKeys( newColorKeys, newAlphaKeys );
	}

	/// <summary>
	/// Returns the start hue when it is lower than the end hue. Otherwise it returns -1 - endHue,
	/// which is always negative. Example: hues 0.7 and 0.3 give -1.3. Equal hues also take the
	/// negative branch.
	/// </summary>
	public static float LowestGradientHue( this Gradient g ) {
		Color.RGBToHSV( g.Evaluate( 0f ), out float h, out float s, out float v );
		Color.RGBToHSV( g.Evaluate( 1f ), out float h2, out s, out v );

		if ( h < h2 )
			return h;

		return -1f - h2;
	}

}
