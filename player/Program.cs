// The start: does the engine's part. It builds the scene that the scripts expect, in code, as a
// Unity scene would hold it (art and sound are blank placeholders), runs it in frames of 0.02 s on
// the commands typed on standard input, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

if (args.Length > 0 && args [0] == "FontTest") {
	Player.FontTest ();
} else {
	Player.Game ();
}
Engine.Frame ();
Console.Write (Player.Show ());
string line;
while ((line = Console.ReadLine ()) != null) {
	string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 3 && words [0] == "click") {
		Player.Click (float.Parse (words [1]), float.Parse (words [2]));
	} else if (words.Length == 1 && words [0] == "space") {
		Player.Space ();
	} else if (words.Length == 2 && words [0] == "wait") {
		Player.Wait (float.Parse (words [1]));
	} else {
		Console.WriteLine ("commands: click X Y, space, wait SECONDS");
		continue;
	}
	Console.Write (Player.Show ());
}

public static class Player
{
	/// <summary>
	/// The game scene: the camera holds GameControllerScript, with the rock prefab, the colour
	/// indicator, the explosion prefab, silent clips, blank button textures and a skin.
	/// </summary>
	public static GameControllerScript Game ()
	{
		GameControllerScript game = Camera ().AddComponent<GameControllerScript> ();
		GameObject rock = new GameObject ("Rock", asset: true);
		rock.AddComponent<Renderer> ();
		rock.AddComponent<AstoridScript> ();
		GameObject indicator = new GameObject ("ColorIndicator");
		indicator.AddComponent<Renderer> ();
		indicator.transform.position = new Vector3 (6, -3.5f, 0);
		game.astoridPrefab = rock;
		game.colorIndicator = indicator;
		game.explosionSystem = new GameObject ("Explosion", asset: true).AddComponent<ParticleSystem> ();
		game.explosions = new[] { Clip ("Explosion1"), Clip ("Explosion2") };
		game.fire = new[] { Clip ("Fire1"), Clip ("Fire2") };
		game.music = Clip ("Music");
		game.SFXCountdown = Clip ("Countdown");
		game.SFXDying = Clip ("Dying");
		game.musicOn = new Texture { name = "music on" };
		game.musicOff = new Texture { name = "music off" };
		game.effectsOn = new Texture { name = "effects on" };
		game.effectsOff = new Texture { name = "effects off" };
		game.guiSkin = new GUISkin ();
		return game;
	}

	public static FontTest FontTest ()
	{
		FontTest fontTest = Camera ().AddComponent<FontTest> ();
		fontTest.guiSkin = new GUISkin ();
		return fontTest;
	}

	/// <summary>
	/// A new scene on a screen of 1280 x 800, with a camera at (0, 0, -10) looking along +z.
	/// </summary>
	static GameObject Camera ()
	{
		Engine.Reset ();
		Screen.width = 1280;
		Screen.height = 800;
		GameObject camera = new GameObject ("Main Camera");
		camera.transform.position = new Vector3 (0, 0, -10);
		camera.AddComponent<Camera> ().fieldOfView = 50;
		return camera;
	}

	static AudioClip Clip (string name) => new AudioClip { name = name, length = 0.5f };

	/// <summary>
	/// A left click at pixel (x, y), counted from the bottom left, for one frame.
	/// </summary>
	public static void Click (float x, float y)
	{
		Input.mousePosition = new Vector3 (x, y, 0);
		Input.mouseDown = true;
		Engine.Frame ();
	}

	public static void Space ()
	{
		Input.keyDown = KeyCode.Space;
		Engine.Frame ();
	}

	public static void Wait (float seconds)
	{
		for (int frames = (int)Math.Round (seconds / Time.deltaTime); frames > 0; frames--) {
			Engine.Frame ();
		}
	}

	/// <summary>
	/// What the last frame drew, each shown object with its colour and pixel, and the sounds
	/// that started or paused since the last call.
	/// </summary>
	public static string Show ()
	{
		List<string> lines = new List<string> { "--- " + Time.time.ToString ("0.00") + " s" };
		lines.AddRange (GUI.drawn);
		foreach (GameObject shown in Engine.scene) {
			foreach (Component c in shown.components) {
				Color? color = c is Renderer r && r.enabled && !(r is LineRenderer) ? r.material.color : (c as ParticleSystem)?.startColor;
				if (color != null) {
					Vector3 pixel = UnityEngine.Camera.main.WorldToScreenPoint (shown.transform.position);
					lines.Add ($"shown {shown.name} {color} at ({pixel.x:F0}, {pixel.y:F0})");
				}
			}
		}
		lines.AddRange (AudioSource.log.Select (s => "sound " + s));
		AudioSource.log.Clear ();
		return string.Join ("\n", lines) + "\n";
	}
}
