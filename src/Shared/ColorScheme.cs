/*
 * Shared UI palette for highlighting and for right and wrong feedback; most colours are byte RGB
 * values divided by 255 into Unity's 0–1 range, with alpha left at 1.
 */
using UnityEngine;

namespace Shared
{
	public static class ColorScheme
	{
		public static readonly Color Background = new Color(255/255f, 250/255f, 255/255f);
		public static readonly Color Foreground = new Color(30/255f, 27/255f, 24/255f);
		public static readonly Color Primary = new Color(29/255f, 118/255f, 219/255f);
		public static readonly Color Secondary = new Color(10/255f, 36/255f, 99/255f);
		public static readonly Color Wrong = new Color(216/255f, 49/255f, 91/255f);
		/// <summary>
		/// These three are given directly as 0–1 floats instead of byte values.
		/// </summary>
		public static readonly Color Correct = new Color(0.55f, 0.77f, 0.29f);
		public static readonly Color DisabledText = new Color(0.7f, 0.7f, 0.7f);
		public static readonly Color ReadOnlyText = new Color(0.5f, 0.5f, 0.5f);
	}
}
