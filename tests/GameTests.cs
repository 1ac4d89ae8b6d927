/*
 * Builds each scene through Player, then drives it only with Player's clicks, space presses and
 * waits, so the scripts see the same frames and input that the console player gives them. Start
 * must run before any helper that reads game, and Play then leaves a level in progress. Shoot and
 * Miss aim by predicting each rock one fixed step ahead with Next and projecting that point
 * through the main camera. Clear keeps other rocks off the click's ray, so each click has one
 * intended outcome. Engine, GUI, Input, Time and the prefs path are static and shared, which is
 * why the tests run one at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Drives the scenes that the player builds, frame by frame as the player does, and reads what
/// the screen shows and the scripts' public members. Where chance decides (the asked colour, a
/// split), each outcome that the code allows is accepted.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Set by Start and null until then, so Shoot, Clear and any read of currentColor need Start
	/// first.
	/// </summary>
	GameControllerScript game;

	public GameTests ()
	{
		// xUnit builds a new instance for each test. Every test therefore starts with no prefs
		// file in the temp folder and reads the default high score, unless it writes the file
		// itself.
		PlayerPrefs.file = Path.Combine (Path.GetTempPath (), "GameTestsPrefs.txt");
		File.Delete (PlayerPrefs.file);
	}

	/// <summary>
	/// Player.Game resets the engine and builds a fresh scene. The one frame then runs every
	/// script's Start and its first OnGUI.
	/// </summary>
	void Start ()
	{
		game = Player.Game ();
		Engine.Frame ();
	}

	/// <summary>
	/// Space starts the countdown, and 2.2 s is 110 frames, the span the countdown test watches.
	/// Show then empties the sound log, so later screens list only new sounds.
	/// </summary>
	void Play ()
	{
		Player.Space ();
		Player.Wait (2.2f);
		Player.Show ();
	}

	static float Hud (string name)
	{
		// Reads the number after a HUD label: "High Score : </color><color=#ccccffaa>0042" gives
		// 42. If the label is absent or the value has a sign, the group is empty and float.Parse
		// throws.
		return float.Parse (Regex.Match (string.Join ("\n", GUI.drawn), ">" + name + @" : </color><color=#ccccffaa>([\d.]+)").Groups [1].Value);
	}

	static AstoridScript[] Rocks (bool active = true)
	{
		// Inactive pool rocks stay in the scene, so active defaults to true to count only the
		// rocks in play.
		return Engine.scene.Select (g => g.GetComponent<AstoridScript> ()).Where (r => r != null && r.IsActive () == active).ToArray ();
	}

	/// <summary>
	/// Where a rock will be after the next fixed step: pulled toward the centre, its speed
	/// capped at 0.35.
	/// </summary>
	static Vector3 Next (AstoridScript rock, out Vector3 velocity)
	{
		Vector3 position = rock.transform.position;
		// The pull is the position divided by its squared length, so it weakens with distance. A
		// rock at rest at (2, 0, 0) gets velocity (-0.01, 0, 0) and moves to (1.99, 0, 0).
		velocity = rock.Velocity - position / position.sqrMagnitude * 0.02f;
		// A velocity of length 0.5 is scaled down to length 0.35 and keeps its direction.
		velocity = velocity.magnitude > 0.35f ? velocity.normalized * 0.35f : velocity;
		return position + velocity;
	}

	bool Clear (Ray ray, AstoridScript target = null)
	{
		// True when each active rock other than target will be more than 0.2 from the ray after
		// the next step. With no active rocks, All gives true.
		return Rocks ().All (r => r == target || game.DistanceToLine (ray, Next (r, out _)) > 0.2f);
	}

	/// <summary>
	/// Clicks where a rock of the asked colour, or of another, will be in the next frame, when
	/// no other active rock will be near that ray; null when none comes within 500 frames.
	/// </summary>
	AstoridScript Shoot (bool asked)
	{
		// Each failed pass advances one frame, so 500 passes cover 10 s of game time.
		for (int frame = 0; frame < 500; frame++, Player.Wait (0.02f)) {
			foreach (AstoridScript rock in Rocks ().Where (r => (r.color == game.currentColor) == asked)) {
				// Engine.Frame runs FixedUpdate before Update, and deltaTime equals
				// fixedDeltaTime, so each frame has exactly one fixed step. Next therefore gives
				// where the rock is when the click is handled.
				Vector3 pixel = Camera.main.WorldToScreenPoint (Next (rock, out _));
				// Skips the box of 200 by 100 pixels at the bottom left, where the tests click the
				// two audio buttons at (50, 50) and (150, 50).
				if ((pixel.x >= 200 || pixel.y >= 100) && Clear (Camera.main.ScreenPointToRay (pixel), rock)) {
					Player.Click (pixel.x, pixel.y);
					return rock;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Clicks a corner that no active rock comes near.
	/// </summary>
	void Miss ()
	{
		// There is no frame limit: it waits one frame at a time until one of three corners is
		// clear. The bottom left corner is left out because it holds the audio buttons.
		for (;; Player.Wait (0.02f)) {
			foreach (Vector3 pixel in new[] { new Vector3 (1270, 790, 0), new Vector3 (1270, 10, 0), new Vector3 (10, 790, 0) }) {
				if (Clear (Camera.main.ScreenPointToRay (pixel))) {
					Player.Click (pixel.x, pixel.y);
					return;
				}
			}
		}
	}

	void Die ()
	{
		// The tests expect each miss to cost one click, so this ends once the HUD shows zero
		// clicks.
		while (Hud ("Clicks") > 0) {
			Miss ();
		}
	}

	[Fact]
	public void StartReadsTheHighScoreFillsThePoolAndPlaysMusic ()
	{
		// Saves a top score of 42 before the scene is built; the HUD is expected to show it padded
		// to four digits.
		File.WriteAllText (PlayerPrefs.file, "topScore=42\n");
		Start ();
		string screen = Player.Show ();
		Assert.Contains ("Play</color>", screen);
		Assert.Contains ("High Score : </color><color=#ccccffaa>0042", screen);
		// All 50 pool rocks start inactive, and none is drawn before play.
		Assert.Equal (50, Rocks (false).Length);
		Assert.DoesNotContain ("shown Rock", screen);
		Assert.Equal (16, game.gameObject.components.OfType<AudioSource> ().Count ());
		Assert.Contains ("sound play Music", screen);
	}

	[Fact]
	public void PlayCountsDownThenStartsLevelFive ()
	{
		Start ();
		// (640, 400) is the centre of the 1280 x 800 screen, counted from the bottom left. The 110
		// frames after it cover the 2.2 s that Play waits.
		Player.Click (640, 400);
		string seen = "";
		for (int frame = 0; frame < 110; frame++) {
			Player.Wait (0.02f);
			seen += Player.Show ();
		}
		foreach (string count in new[] { ">4<", ">3<", ">2<", ">1<", ">GO!<", "sound play Countdown" }) {
			Assert.Contains (count, seen);
		}
		Assert.Equal (5, Hud ("Level"));
		Assert.Equal (5, Rocks ().Length);
		Assert.InRange (Hud ("Time left"), 24.5f, 25);
		Assert.Equal (10, Hud ("Clicks"));
		Assert.Equal (0, Hud ("Score"));
		Assert.Contains (Rocks (), r => r.color == game.currentColor);
		Assert.Contains ("shown ColorIndicator " + Colors.color [game.currentColor], Player.Show ());
	}

	[Fact]
	public void AHitScoresExplodesAndAsksAgain ()
	{
		Start ();
		Play ();
		Color asked = Colors.color [game.currentColor];
		AstoridScript rock = Shoot (true);
		string screen = Player.Show ();
		Assert.Contains ("shown Explosion(Clone) " + asked, screen);
		Assert.Contains ("sound play Fire", screen);
		Assert.Contains ("sound play Explosion", screen);
		Assert.Contains (Rocks (), r => r.color == game.currentColor);
		// One hit from 10 clicks leaves 9, and the test reads 13 as a split that added 4 clicks.
		// The rocks go from 5 to 4, or to 6 when two more join.
		bool split = Hud ("Clicks") == 13;
		Assert.Equal (split ? 6 : 4, Rocks ().Length);
		Assert.Equal (split ? 13 : 9, Hud ("Clicks"));
		Assert.Equal (split, Hud ("Time left") > 25);
		// A split takes the first inactive rocks of the pool, the rock just hit first, and
		// gives them new points.
		Assert.Equal (split, rock.IsActive ());
		Assert.InRange (Hud ("Score"), split ? 10 : rock.Points, split ? 99 : rock.Points);
		// After 2.1 s the explosion copy must be gone from the scene, not only hidden.
		Player.Wait (2.1f);
		Assert.DoesNotContain ("Explosion(Clone)", Player.Show ());
		Assert.DoesNotContain (Engine.scene, g => g.name == "Explosion(Clone)");
	}

	[Fact]
	public void ClearingEveryRockLoadsTheNextLevel ()
	{
		Start ();
		Play ();
		float clicks = 0;
		while (Hud ("Level") == 5) {
			clicks = Hud ("Clicks");
			Assert.NotNull (Shoot (true));
		}
		Assert.Equal (6, Hud ("Level"));
		// clicks is read before the last shot, which costs one. With 8 read, (8 - 1) * 1.25 =
		// 8.75, which truncates to 8; adding 7 gives 15.
		Assert.Equal ((int)((clicks - 1) * 1.25f) + 7, Hud ("Clicks"));
		Assert.Equal (30, Hud ("Time left"));
		Assert.Equal (6, Rocks ().Length);
		Assert.Contains (Rocks (), r => r.color == game.currentColor);
		Player.Wait (1);
		// Player.Camera sets fieldOfView to 50; one second into level 6 it is expected between 51
		// and 54.
		Assert.InRange (Camera.main.fieldOfView, 51, 54);
	}

	[Fact]
	public void RunningOutOfClicksEndsTheGame ()
	{
		Start ();
		Play ();
		Die ();
		string screen = Player.Show ();
		Assert.Contains ("Game\nOver", screen);
		Assert.Contains ("sound play Dying", screen);
		// Game over leaves the level's 5 rocks active, and after 2.1 s the Play button is back.
		Assert.Equal (5, Rocks ().Length);
		Player.Wait (2.1f);
		Assert.Contains ("Play</color>", Player.Show ());
	}

	[Fact]
	public void AudioButtonsSwitchSoundAndNeverFire ()
	{
		Start ();
		Play ();
		// Pixels count from the bottom left, and GUI.Button turns y into 800 - y. Both clicks
		// therefore land at GUI y 750, near the bottom of the screen.
		Player.Click (50, 50);
		Player.Click (150, 50);
		Miss ();
		string screen = Player.Show ();
		// With effects off, the miss plays no Fire, so pausing the music is the only sound. The
		// miss still costs a click, while the button clicks cost none.
		Assert.Equal (new[] { "sound pause Music" }, Regex.Matches (screen, "sound .*").Select (m => m.Value));
		Assert.Contains ("[music off]", screen);
		Assert.Contains ("[effects off]", screen);
		Assert.Equal (9, Hud ("Clicks"));
		Player.Click (50, 50);
		Player.Click (150, 50);
		Miss ();
		screen = Player.Show ();
		Assert.Contains ("sound play Music", screen);
		Assert.Contains ("sound play Fire", screen);
		// Both buttons are switched back on: the music plays again, the miss fires, and the click
		// count falls to 8.
		Assert.Equal (8, Hud ("Clicks"));
	}

	[Fact]
	public void TheHudIsAlwaysShownSizedFromThePixelWidth ()
	{
		Start ();
		string menu = Player.Show ();
		Play ();
		foreach (string screen in new[] { menu, Player.Show () }) {
			foreach (string name in new[] { "Level", "High Score", "Score", "Clicks", "Time left" }) {
				Assert.Contains ("<size=32><color=#ffffffaa>" + name + " : ", screen);
			}
			// 320 is a quarter of the 1280-pixel width. Both labels are expected on the menu and
			// during play alike.
			Assert.Contains ("label (12, 0, 320, 64)", screen);
			Assert.Contains ("label (480, 36, 320, 64)", screen);
		}
	}

	[Fact]
	public void RocksArePulledInFadeWithDepthAndDrawTails ()
	{
		Start ();
		Play ();
		AstoridScript[] rocks = Rocks ();
		// Predictions are taken before the frame so they can be compared with the positions after
		// it.
		List<(Vector3 position, Vector3 velocity)> next = rocks.Select (r => (Next (r, out Vector3 velocity), velocity)).ToList ();
		Player.Wait (0.02f);
		string screen = Player.Show ();
		for (int i = 0; i < rocks.Length; i++) {
			Vector3 position = rocks [i].transform.position;
			Assert.True ((next [i].position - position).magnitude < 1e-4f);
			// The brightness factor falls by half for each unit of depth past 2 and is clamped: z
			// 2 gives 1, z 3 gives 0.5, and z 4 or more gives 0. Color's operator scales alpha as
			// well.
			Color color = Colors.color [rocks [i].color] * Mathf.Clamp (1 - (position.z - 2) * 0.5f, 0, 1);
			Assert.Contains ($"shown Rock(Clone) {color} at", screen);
			LineRenderer tail = rocks [i].GetComponent<LineRenderer> ();
			Assert.Equal (25, tail.positions.Length);
			// The tail's first point lies one more uncapped step ahead: the pull at the new
			// position is added to the velocity of the step just taken.
			Vector3 first = position + next [i].velocity - position / position.sqrMagnitude * 0.02f;
			Assert.True ((tail.positions [0] - first).magnitude < 1e-4f);
		}
		// Only rocks in play draw tails, and every "shown Rock" line must come from an active
		// rock.
		Assert.All (Rocks (false), r => Assert.Empty (r.GetComponent<LineRenderer> ().positions));
		Assert.Equal (rocks.Length, Regex.Matches (screen, "shown Rock").Count);
	}

	[Fact]
	public void FontTestShowsEachSizeAndWrapsAtTheCameraWidth ()
	{
		Player.FontTest ();
		Engine.Frame ();
		string screen = Player.Show ();
		// The Rect's width is filled from the size in the markup, not from the label's width, so
		// the widths here are font sizes 5, 10, ... 245.
		List<Rect> cells = Regex.Matches (screen, @"label \((\d+), (\d+), (\d+), \d+\) <size=(\d+)>X</size>")
			.Select (m => new Rect (float.Parse (m.Groups [1].Value), float.Parse (m.Groups [2].Value), float.Parse (m.Groups [4].Value), 0)).ToList ();
		Assert.Equal (Enumerable.Range (1, 49).Select (i => i * 5f), cells.Select (c => c.width));
		Assert.Equal (49, Regex.Matches (screen, @"<size=10>\d+</size>").Count);
		Assert.True (cells.Select (c => c.y).Distinct ().Count () > 1);
		for (int i = 1; i < cells.Count; i++) {
			Assert.True (cells [i].x + cells [i].width <= 1280);
			// A cell starts a new row exactly when it would not fit after the previous cell plus a
			// gap of 5. A cell of 200 after one ending at 1100 would reach 1305 > 1280, so it
			// starts at x 0.
			Assert.Equal (cells [i].x == 0, cells [i - 1].x + cells [i - 1].width + 5 + cells [i].width > 1280);
		}
	}

	[Fact]
	public void OnlyAnActiveRockOfTheAskedColourNearTheRayIsHit ()
	{
		Start ();
		Play ();
		// The miss leaves 9 clicks. A wrong-colour hit costs one more and scores nothing; when
		// every rock has the asked colour, no shot is made.
		Miss ();
		AstoridScript wrong = Shoot (false);
		Assert.True (wrong != null || Rocks ().All (r => r.color == game.currentColor));
		Assert.Equal (wrong == null ? 9 : 8, Hud ("Clicks"));
		Assert.Equal (0, Hud ("Score"));
		Assert.Equal (5, Rocks ().Length);
		Assert.DoesNotContain ("Explosion", Player.Show ());
		// The rock just hit stays where it was, inactive: a click there again never hits it.
		AstoridScript hit = Shoot (true);
		// Four rocks left means the hit brought no split. The score must stay unchanged for as
		// long as the count is still 4 after the click.
		if (Rocks ().Length == 4) {
			Vector3 pixel = Camera.main.WorldToScreenPoint (hit.transform.position);
			float score = Hud ("Score");
			Player.Click (pixel.x, pixel.y);
			Assert.Equal (Rocks ().Length == 4, Hud ("Score") == score);
		}
	}

	[Fact]
	public void TheLastClickEndsTheGameOnlyWithRocksLeft ()
	{
		Start ();
		Play ();
		// Clears all but one rock, burns clicks down to one, then hits the last rock. The level
		// then ends without a game over, or a split leaves 1 - 1 + 4 = 4 clicks.
		while (Rocks ().Length > 1) {
			Assert.NotNull (Shoot (true));
		}
		while (Hud ("Clicks") > 1) {
			Miss ();
		}
		Shoot (true);
		Assert.DoesNotContain ("Game\nOver", Player.Show ());
		Assert.True (Hud ("Level") == 6 || Hud ("Clicks") == 4);
		Start ();
		Play ();
		// Nine misses from 10 leave one click. The final shot must show game over exactly when it
		// leaves zero clicks, which a split would prevent.
		for (int i = 0; i < 9; i++) {
			Miss ();
		}
		Shoot (true);
		Assert.Equal (Hud ("Clicks") == 0, Player.Show ().Contains ("Game\nOver"));
	}

	[Fact]
	public void RunningOutOfTimeEndsTheGame ()
	{
		Start ();
		Play ();
		// The level starts with 25 s, so after 24 s the game still runs, and 1.5 s more passes the
		// limit with the timer at 0.
		Player.Wait (24);
		Assert.DoesNotContain ("Game\nOver", Player.Show ());
		Player.Wait (1.5f);
		string screen = Player.Show ();
		Assert.Contains ("Game\nOver", screen);
		Assert.Contains ("sound play Dying", screen);
		Assert.Equal (0, Hud ("Time left"));
	}

	[Fact]
	public void TheHighScoreIsSavedOnlyWhenBeatenAndKept ()
	{
		// The tests expect one hit to beat a stored 5, so the new score is saved at game over and
		// shown as the high score in the next scene. A stored 1000 is not overwritten.
		File.WriteAllText (PlayerPrefs.file, "topScore=5\n");
		Start ();
		Play ();
		Shoot (true);
		float score = Hud ("Score");
		Die ();
		Assert.Equal (score, PlayerPrefs.GetInt ("topScore", 0));
		Start ();
		Assert.Equal (score, Hud ("High Score"));
		File.WriteAllText (PlayerPrefs.file, "topScore=1000\n");
		Start ();
		Play ();
		Shoot (true);
		Die ();
		Assert.Equal (1000, PlayerPrefs.GetInt ("topScore", 0));
	}
}
