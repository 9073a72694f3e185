// Stand-in for Unity's UI components (UnityEngine.UI): only what the game's scripts and the example use.
using System;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}

	public class Image : Behaviour
	{
		float fill = 1;

		// Kept within 0..1, as in Unity.
		public float fillAmount { get { return fill; } set { fill = Math.Clamp(value, 0, 1); } }
	}

	// What the button calls when pressed; a disabled button does nothing.
	public class Button : Behaviour
	{
		public Action onClick;
	}
}
