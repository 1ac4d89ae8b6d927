// A stand-in for the Unity engine: time, input, the screen and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float deltaTime = 0.02f;
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode
	{
		Space
	}

	/// <summary>
	/// What the player feeds in holds for one frame. Mouse positions count from the bottom left.
	/// </summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseDown;
		public static KeyCode? keyDown;

		public static bool GetMouseButtonDown (int button) => button == 0 && mouseDown;
		public static bool GetKeyDown (KeyCode key) => keyDown == key;
	}

	public enum ScreenOrientation
	{
		LandscapeLeft
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width, height, sleepTimeout;
		public static ScreenOrientation orientation;
	}

	/// <summary>
	/// Keeps its ints in a small file, a key=value line each, so that they survive a restart.
	/// </summary>
	public static class PlayerPrefs
	{
		public static string file = Path.Combine (AppContext.BaseDirectory, "PlayerPrefs.txt");

		static Dictionary<string, int> Read ()
		{
			if (!File.Exists (file)) {
				return new Dictionary<string, int> ();
			}
			return File.ReadAllLines (file).Select (l => l.Split ('=')).ToDictionary (p => p [0], p => int.Parse (p [1]));
		}

		public static int GetInt (string key, int defaultValue)
		{
			return Read ().TryGetValue (key, out int value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			Dictionary<string, int> prefs = Read ();
			prefs [key] = value;
			File.WriteAllLines (file, prefs.Select (p => p.Key + "=" + p.Value));
		}
	}
}
