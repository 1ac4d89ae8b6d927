/*
 * Runs the game as a state machine. Update moves from the menu through a countdown to play, then
 * dying and back to the menu, while OnGUI draws each screen and the score bar and starts the
 * countdown from the menu. Bodies come from a pool of 50 built in Start and are only ever
 * activated and deactivated. A click fires a laser that scores only on the nearest active body
 * within reach whose colour matches the target. Clearing every body loads the next level, and
 * running out of clicks or time ends the run.
 */
using UnityEngine;
using System.Collections.Generic;

enum GAMESTATES
{
		MENU,
		STARTCOUNTDOWN,
		COUNTDOWN,
		PLAYING,
		DYING,
		DEAD
}

public class GameControllerScript : MonoBehaviour
{
		/// <summary>
		/// Size of the body pool; spawning and splitting stop quietly once every pooled body is
		/// active.
		/// </summary>
		const int MAXIMUMASTORIDS = 50;
		/// <summary>
		/// Number of sound-effect voices; a new sound is dropped while all of them are busy.
		/// </summary>
		const int MAXIMUMAUDIOSOURCES = 15;
		/// <summary>
		/// Largest distance from the click ray, in world units, at which the nearest body still
		/// counts as hit.
		/// </summary>
		const float HANDICAP = 1.0f;
		GAMESTATES CurrentGameState = GAMESTATES.MENU;
		public GameObject colorIndicator;
		public GameObject astoridPrefab;
		/// <summary>
		/// Palette index the player must hit, set from a randomly chosen active body.
		/// </summary>
		public int currentColor;
		private int clicks;
		private int level;
		private int score;
		private AstoridScript[] astorids;
		public ParticleSystem explosionSystem;
		public AudioClip[] explosions;
		public AudioClip[] fire;
		public AudioClip music;
		private AudioSource MusicSource;
		private AudioSource[] SFXSources;
		public GUISkin guiSkin;
		public Texture effectsOn;
		public Texture effectsOff;
		public Texture musicOn;
		public Texture musicOff;
		bool isMusicOn;
		bool isEffectsOn;
		Rect audioMenuRect;
		int topScore;
		LineRenderer laser;
		float laserFiredTime;
		float laserDuration;
		float dyingTime;
		public AudioClip SFXDying;
		float dyingDuration = 2.0f;
		float cameraFieldOfView = 50;

		/// <summary>
		/// UpdateCountDown runs this down at twice real time, so the countdown lasts about two
		/// seconds.
		/// </summary>
		float startTime = 4;
		float currentTime;
		int lastCount;
		int currentCount;
		public AudioClip SFXCountdown;
		string countText;

		/// <summary>
		/// Seconds left in the level: set by LoadLevel, raised by splits, and the run ends once it
		/// falls below zero.
		/// </summary>
		float levelTimer;

		void Start ()
		{
				laser = gameObject.AddComponent<LineRenderer> ();
				laser.material = new Material (Shader.Find ("Custom/LinerendereShader"));
				laser.SetVertexCount (2);
				laser.SetWidth (0.1f, 0);
				laser.SetPosition (0, Vector3.zero);
				laser.SetColors (Color.yellow, Color.red);
				laser.GetComponent<Renderer> ().enabled = false;
				laserDuration = 0.55f;
				topScore = PlayerPrefs.GetInt ("topScore", 0);
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				Screen.orientation = ScreenOrientation.LandscapeLeft;

				// In Input.mousePosition coordinates, whose origin is bottom-left, this covers the
				// two audio buttons that OnGUI draws at the bottom-left, each Screen.height/8
				// square, so pressing them does not fire the laser.
				audioMenuRect = new Rect (0f, 0f, Screen.height / 4f, Screen.height / 8f);

				astorids = new AstoridScript[MAXIMUMASTORIDS];
				for (int i = 0; i < astorids.Length; i++) {
						GameObject temp = (GameObject)Instantiate (astoridPrefab);
						astorids [i] = temp.GetComponent<AstoridScript> ();
						// Hidden until SpawnAstorids or splitAstorid activates it.
						astorids [i].DeActivate ();
				}
				CurrentGameState = GAMESTATES.MENU;

				SFXSources = new AudioSource[MAXIMUMAUDIOSOURCES];
				for (int i = 0; i < SFXSources.Length; i++) {
						SFXSources [i] = gameObject.AddComponent<AudioSource> ();
						SFXSources [i].volume = 1.0f;
						SFXSources [i].loop = false;
				}
				MusicSource = gameObject.AddComponent<AudioSource> ();
				MusicSource.volume = 0.5f;
				MusicSource.clip = music;
				MusicSource.loop = true;
				MusicSource.Play ();
				isMusicOn = true;
				isEffectsOn = true;
		}

		/// <summary>
		/// Runs for a single frame from STARTCOUNTDOWN and switches straight to COUNTDOWN, so the
		/// countdown sound starts only once.
		/// </summary>
		void InitCountDown ()
		{
				currentTime = startTime;
				lastCount = (int)currentTime;
				currentCount = (int)currentTime;
				countText = currentCount.ToString ();
				CurrentGameState = GAMESTATES.COUNTDOWN;
				PlaySFX (SFXCountdown, 0.7f);
		}

		/// <summary>
		/// Returns the text to show: the integer part while the time is above 1, and "GO!" between
		/// 0 and 1. Once the time goes negative it starts the game and switches to PLAYING; in that
		/// frame, for example, -0.03 truncates to "0".
		/// </summary>
		string UpdateCountDown ()
		{
				currentTime -= Time.deltaTime * 2;
				if (currentTime < 0) {
						InitGame ();
						CurrentGameState = GAMESTATES.PLAYING;
				}
				if (currentTime > 0 && currentTime < 1) {
						return "GO!";
				} else {
						return ((int)currentTime).ToString ();
				}

		}

		/// <summary>
		/// Scans the pool from the start and activates up to count inactive bodies. Each gets a
		/// random spot in a cube of side 6.2 around the origin, a small velocity, a colour and
		/// 10–99 points.
		/// </summary>
		void SpawnAstorids (int count)
		{
				int i = 0;
				int j = 0;
				while (j<count && i < MAXIMUMASTORIDS) {
						if (!astorids [i].IsActive ()) {
								astorids [i].Activate ();
								astorids [i].transform.position = new Vector3 (UnityEngine.Random.Range (-3.1f, 3.1f), UnityEngine.Random.Range (-3.1f, 3.1f), UnityEngine.Random.Range (-3.1f, 3.1f));
								astorids [i].Velocity = new Vector3 (UnityEngine.Random.Range (-0.1f, 0.1f), UnityEngine.Random.Range (-0.1f, 0.1f), UnityEngine.Random.Range (-0.1f, 0.1f));
								astorids [i].SetColor (UnityEngine.Random.Range (0, Colors.color.Count));
								astorids [i].Points =  UnityEngine.Random.Range (10, 100);
								j++;
						}
						i++;
				}
		}

		/// <summary>
		/// Uses the same scan as SpawnAstorids but only collects the bodies, so it can return fewer
		/// than count when the pool is nearly full.
		/// </summary>
		List<AstoridScript>  GetInactiveAstorids (int count)
		{
				List<AstoridScript> returnList = new List<AstoridScript> ();

				int i = 0;
				int j = 0;
				while (j<count && i < MAXIMUMASTORIDS) {
						if (!astorids [i].IsActive ()) {
								returnList.Add (astorids [i]);
								j++;
						}
						i++;
				}
				return returnList;
		}

		// Update is called once per frame
		void Update ()
		{
				switch (CurrentGameState) {
				case GAMESTATES.MENU:
				
						break;
				case GAMESTATES.STARTCOUNTDOWN:
						InitCountDown ();
						break;
				case GAMESTATES.COUNTDOWN:
						countText = UpdateCountDown ();
						break;
				case GAMESTATES.PLAYING:
						levelTimer -= Time.deltaTime;
			if (Input.GetMouseButtonDown (0) && !audioMenuRect.Contains (Input.mousePosition)) {
								Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
								// End point 10 units along the click ray; a hit moves it to the
								// body. The line starts at the world origin.
								Vector3 mouseDirection = ray.origin + ray.direction * 10.0f;
				
								laserFiredTime = Time.time;
								laser.SetPosition (1, mouseDirection);
								// Uses this component's own enabled flag, which is true whenever
								// Update runs.
								laser.GetComponent<Renderer> ().enabled = enabled;
								PlaySFX (fire [UnityEngine.Random.Range (0, fire.Length)], UnityEngine.Random.Range (1.0f, 3.0f));
								// Every shot costs a click, hit or miss.
								clicks--;
				
								AstoridScript astoridToBeClicked = null;
								float closestDistance = float.MaxValue;
				
				
								// Keeps the active body closest to the ray. If none is active, the
								// target stays null and the distance stays MaxValue, so the hit
								// test below fails on its first operand.
								foreach (AstoridScript astorid in astorids) {
										float distance = DistanceToLine (ray, astorid.transform.position);
										if (astoridToBeClicked == null || closestDistance > distance) {
												if (astorid.IsActive ()) {
														astoridToBeClicked = astorid;
														closestDistance = distance;
												}
										}
								}
				
								if (closestDistance < HANDICAP && astoridToBeClicked.color == currentColor) {
										laser.SetPosition (1, astoridToBeClicked.transform.position);
										astoridToBeClicked.DeActivate ();
										score += astoridToBeClicked.Points;
										PlaySFX (explosions [UnityEngine.Random.Range (0, explosions.Length)]);
										// Each explosion is a fresh particle system, destroyed
										// after two seconds.
										ParticleSystem temp = (ParticleSystem)Instantiate (explosionSystem);
										temp.transform.position = astoridToBeClicked.transform.position;
										temp.startColor = Colors.color [astoridToBeClicked.color];
										Destroy (temp.gameObject, 2);
					
										// One hit in five splits the body, adding 5 seconds and 4
										// clicks; the new bodies keep the level from counting as
										// cleared in this frame.
										if (UnityEngine.Random.Range (0f, 1f) < 0.2f) {
												splitAstorid (astoridToBeClicked);
												levelTimer += 5;
												clicks += 4;
										}
					
										// The level number is raised before loading. Otherwise the
										// target colour is chosen again from the bodies that
										// remain.
										if (IsAllAstoridsGone ()) {
												LoadLevel (++level);
										} else {
												GetRemainingRandomColor ();
										}
								}
				
								// After a level clear, LoadLevel has already respawned bodies and
								// added clicks, so this fires only when clicks or time have run
								// out.
								if ((!IsAllAstoridsGone () && clicks <= 0) || levelTimer < 0)
										Die ();
						}
			
						
						// Eases the view toward the target angle, which LoadLevel widens by 4
						// degrees per level.
						GetComponent<Camera> ().fieldOfView = Mathf.Lerp (GetComponent<Camera> ().fieldOfView, cameraFieldOfView, Time.deltaTime * 0.5f);
						if (laserFiredTime + laserDuration < Time.time)
								laser.GetComponent<Renderer> ().enabled = false;
						// Also ends the run when time runs out with no click in this frame.
						if (levelTimer < 0) {
								levelTimer = 0;
								// A click in this frame may already have ended the game on the time left.
								if (CurrentGameState == GAMESTATES.PLAYING)
										Die ();
						}
						break;
				case GAMESTATES.DYING:
						// Shows Game Over for two seconds, then DEAD lasts one frame before MENU.
						if (dyingTime + dyingDuration < Time.time)
								CurrentGameState = GAMESTATES.DEAD;
						break;
				case GAMESTATES.DEAD:
						CurrentGameState = GAMESTATES.MENU;
						break;
				}
		}

		/// <summary>
		/// Activates up to two pooled bodies at the hit body's position, each with its own
		/// velocity, colour and points. The hit body is already inactive, so the scan may return it
		/// as one of the two.
		/// </summary>
		void splitAstorid (AstoridScript astorid)
		{
				List<AstoridScript> newAstorids = GetInactiveAstorids (2);
				
				foreach (AstoridScript temp in newAstorids) {
						temp.Activate ();
						temp.transform.position = astorid.transform.position;
						temp.Velocity = new Vector3 (UnityEngine.Random.Range (-0.1f, 0.1f), UnityEngine.Random.Range (-0.1f, 0.1f), UnityEngine.Random.Range (-0.1f, 0.1f));
						temp.SetColor (UnityEngine.Random.Range (0, Colors.color.Count));
						temp.Points =  UnityEngine.Random.Range (10, 100);
				}
		}

		/// <summary>
		/// Saves a new best under the "topScore" key read in Start, and starts the timed DYING
		/// phase.
		/// </summary>
		void Die ()
		{
				if (topScore < score) {
						topScore = score;
						PlayerPrefs.SetInt ("topScore", score);
				}
				laser.GetComponent<Renderer> ().enabled = false;
				PlaySFX (SFXDying);
				CurrentGameState = GAMESTATES.DYING;
				dyingTime = Time.time;
		}

		bool IsAllAstoridsGone ()
		{
				foreach (AstoridScript astorid in astorids) {
						if (astorid.IsActive ())
								return false;
				}
				return true;
		}

		/// <summary>
		/// Perpendicular distance from the point to the ray's infinite line. It equals the cross
		/// product's length because a Ray keeps a unit direction; points behind the origin count as
		/// well.
		/// </summary>
		public float DistanceToLine (Ray ray, Vector3 point)
		{
				return Vector3.Cross (ray.direction, point - ray.origin).magnitude;
		}

		/// <summary>
		/// Plays on the first idle voice at normal pitch; with effects off or all voices busy, the
		/// sound is dropped.
		/// </summary>
		private void PlaySFX (AudioClip ac)
		{
				if (isEffectsOn) {
						for (int i = 0; i < SFXSources.Length; i++) {
								if (!SFXSources [i].isPlaying) {
										SFXSources [i].clip = ac;
										SFXSources [i].pitch = 1.0f;
										SFXSources [i].Play ();
										break;
								}
						}
				}
		}

		/// <summary>
		/// Same as the version above with a given pitch; the fire sounds use a random pitch from 1
		/// to 3.
		/// </summary>
		private void PlaySFX (AudioClip ac, float pitch)
		{
				if (isEffectsOn) {
						for (int i = 0; i < SFXSources.Length; i++) {
								if (!SFXSources [i].isPlaying) {
										SFXSources [i].clip = ac;
										SFXSources [i].pitch = pitch;
										SFXSources [i].Play ();
										break;
								}
						}
				}
		}

		void OnGUI ()
		{
				// Text size follows camera width: at 1280 pixels, factor is 32 for the score bar
				// and 4×32=128 for headings, and scoreFactor is 12.
				int factor = (int)(GetComponent<Camera> ().pixelWidth / 40f);
				int scoreFactor = (int)(GetComponent<Camera> ().pixelWidth / 100f);
				// Pulses the blue channel between 160 and 250, about 1.6 times a second, as a
				// two-digit hex value for the colour tags.
				int blue = (int)((Mathf.Sin (Time.time * 10) + 1) * 45f + 160f);
				string blueHex = blue.ToString ("x2");
				GUI.skin = guiSkin;
				switch (CurrentGameState) {
				case GAMESTATES.MENU:
						GUI.skin.GetStyle ("Button").alignment = TextAnchor.MiddleCenter;
						// Setting the state here lets Update's next frame run InitCountDown.
						if (GUI.Button (new Rect (Screen.width / 2 - 240, GetComponent<Camera> ().pixelHeight / 2 - 100, 480, 200), "<size=" + factor * 4 + "><color=#4444" + blueHex + "dd>Play</color></size>") || Input.GetKeyDown (KeyCode.Space)) {
								CurrentGameState = GAMESTATES.STARTCOUNTDOWN;
						}
						break;
				case GAMESTATES.COUNTDOWN:
						GUI.skin.GetStyle ("Label").alignment = TextAnchor.MiddleCenter;
						GUI.Label (new Rect (Screen.width / 2 - 240, Screen.height / 2 - 100, 480, 200), "<size=" + factor * 4 + "><color=#2222" + blueHex + "dd>" + countText + "</color></size>");
						break;
				case GAMESTATES.PLAYING:
						
						break;
				case GAMESTATES.DYING:
						GUI.skin.GetStyle ("Label").alignment = TextAnchor.MiddleCenter;
						GUI.Label (new Rect (Screen.width / 2 - 240, GetComponent<Camera> ().pixelHeight / 2 - 200, 480, 400), "<size=" + factor * 4 + "><color=#4444" + blueHex + "dd>Game\nOver</color></size>");
						break;
				case GAMESTATES.DEAD:
						break;
				}
				
				// The score bar is drawn in every state.
				GUI.skin.GetStyle ("Label").alignment = TextAnchor.UpperLeft;
				GUI.Label (new Rect (scoreFactor, 0, 320, 64), "<size=" + factor + "><color=#ffffffaa>Level : </color><color=#ccccffaa>" + level.ToString ("d4") + "</color></size>");
				GUI.skin.GetStyle ("Label").alignment = TextAnchor.UpperCenter;
				GUI.Label (new Rect (Screen.width / 2 - 200, 0, 400, 64), "<size=" + factor + "><color=#ffffffaa>High Score : </color><color=#ccccffaa>" + topScore.ToString ("d4") + "</color></size>");
		
				
				GUI.Label (new Rect (Screen.width / 2 - 160, scoreFactor * 3, 320, 64), "<size=" + factor + "><color=#ffffffaa>Score : </color><color=#ccccffaa>" + score.ToString ("d4") + "</color></size>");
				GUI.skin.GetStyle ("Label").alignment = TextAnchor.UpperRight;
				GUI.Label (new Rect (Screen.width - 330, 0, 320, 64), "<size=" + factor + "><color=#ffffffaa>Clicks : </color><color=#ccccffaa>" + clicks.ToString ("d4") + "</color></size>");
				GUI.skin.GetStyle ("Label").alignment = TextAnchor.UpperRight;
				GUI.Label (new Rect (Screen.width - 400, scoreFactor * 3, 390, 64), "<size=" + factor + "><color=#ffffffaa>Time left : </color><color=#ccccffaa>" + levelTimer.ToString ("000.00") + "</color></size>");

				float buttonheight = Screen.height / 8f;

				// Music pauses and resumes; the effects toggle only blocks new sounds in PlaySFX,
				// so sounds already playing finish.
				if (isMusicOn) {
						if (GUI.Button (new Rect (0, Screen.height - buttonheight, buttonheight, buttonheight), musicOn)) {
								isMusicOn = false;
								MusicSource.Pause ();
						}
				} else if (GUI.Button (new Rect (0, Screen.height - buttonheight, buttonheight, buttonheight), musicOff)) {
						isMusicOn = true;
						MusicSource.Play ();
				}
				if (isEffectsOn) {
						if (GUI.Button (new Rect (buttonheight, Screen.height - buttonheight, buttonheight, buttonheight), effectsOn)) {
								isEffectsOn = false;
						}
				} else if (GUI.Button (new Rect (buttonheight, Screen.height - buttonheight, buttonheight, buttonheight), effectsOff)) {
						isEffectsOn = true;
				}

				
		}

		/// <summary>
		/// LoadLevel runs before clicks and the view angle are set, so its click bonus and +4
		/// degrees give way to 10 clicks and 50 degrees. Each run starts at level 5.
		/// </summary>
		void InitGame ()
		{
				SetAllAstoridsInActive ();
				level = 5;
				LoadLevel (level);
				clicks = 10;
				cameraFieldOfView = 50;
				score = 0;
		}

		private void SetAllAstoridsInActive ()
		{
				
				foreach (AstoridScript astorid in astorids) {
						astorid.DeActivate ();
				}
		}

		/// <summary>
		/// Example: moving to level 6 with 3 clicks left gives 30 seconds and (int)3.75+6+1 = 10
		/// clicks.
		/// </summary>
		void LoadLevel (int level)
		{
				levelTimer = 5 * level;
				clicks = (int)(clicks * 1.25f) + level + 1;	
				SpawnAstorids (level);
				GetRemainingRandomColor ();
				cameraFieldOfView += 4;
		}

		/// <summary>
		/// Both callers reach this only with at least one active body, so the target colour can
		/// always be hit.
		/// </summary>
		void GetRemainingRandomColor ()
		{
				currentColor = SelectRandomActiveAstorid ().color;
				colorIndicator.GetComponent<Renderer> ().material.color = Colors.color [currentColor];
		}

		/// <summary>
		/// Picks uniformly among the bodies active right now.
		/// </summary>
		AstoridScript SelectRandomActiveAstorid ()
		{
				List<AstoridScript> activeAstorids = new List<AstoridScript> ();
				foreach (AstoridScript astorid in astorids) {
						if (astorid.IsActive ()) {
								activeAstorids.Add (astorid);
						}
				}
				int idx = UnityEngine.Random.Range (0, activeAstorids.Count); 
				return activeAstorids [idx];
		}
}
