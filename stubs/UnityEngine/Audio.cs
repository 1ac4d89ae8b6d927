// A stand-in for the Unity engine: sound. Nothing is heard: a clip is a name and a length, and
// what starts or pauses is logged, so that the player can print it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public static readonly List<string> log = new List<string> ();
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public AudioClip clip;
		bool playing;
		float startTime;

		/// <summary>
		/// Its clip plays for the clip's length at that pitch, or on and on when it loops, until
		/// Pause.
		/// </summary>
		public bool isPlaying => playing && (loop || Time.time < startTime + clip.length / pitch);

		public void Play ()
		{
			playing = true;
			startTime = Time.time;
			log.Add ("play " + clip.name);
		}

		public void Pause ()
		{
			playing = false;
			log.Add ("pause " + clip.name);
		}
	}
}
