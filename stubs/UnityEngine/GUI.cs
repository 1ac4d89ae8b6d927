// A stand-in for the Unity engine: the immediate GUI. It draws nothing: it keeps what each frame
// drew, a line each, so that the player can print it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
	}

	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle> ();

		public GUIStyle GetStyle (string styleName)
		{
			if (!styles.ContainsKey (styleName)) {
				styles [styleName] = new GUIStyle ();
			}
			return styles [styleName];
		}
	}

	/// <summary>
	/// Rects count from the top left of the screen.
	/// </summary>
	public static class GUI
	{
		public static readonly List<string> drawn = new List<string> ();
		static readonly GUISkin defaultSkin = new GUISkin ();
		static GUISkin current;

		public static GUISkin skin { get => current; set => current = value ?? defaultSkin; }

		public static void Label (Rect position, string text)
		{
			drawn.Add ("label " + position + " " + text);
		}

		/// <summary>
		/// True when the frame's click falls in its rect.
		/// </summary>
		public static bool Button (Rect position, string text)
		{
			drawn.Add ("button " + position + " " + text);
			return Input.GetMouseButtonDown (0) && position.Contains (new Vector3 (Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0));
		}

		public static bool Button (Rect position, Texture image) => Button (position, "[" + image.name + "]");
	}
}
