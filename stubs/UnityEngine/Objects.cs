// A stand-in for the Unity engine: objects, components, scripts and the calls of each frame.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Copies a scene object or prefab into the scene, each component with it, and wakes the
		/// copy's scripts. For a component, copies its object and returns the copy's component.
		/// </summary>
		public static Object Instantiate (Object original)
		{
			if (original is Component component) {
				List<Component> components = component.gameObject.components;
				return ((GameObject)Instantiate (component.gameObject)).components [components.IndexOf (component)];
			}
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject (source.name + "(Clone)");
			copy.components.Clear ();
			foreach (Component c in source.components) {
				copy.components.Add (c.CopyTo (copy));
			}
			foreach (MonoBehaviour script in copy.components.OfType<MonoBehaviour> ().ToList ()) {
				script.Call ("Awake");
			}
			return copy;
		}

		public static void Destroy (Object obj, float t)
		{
			Engine.pending.Add ((obj, Time.time + t));
		}
	}

	public class GameObject : Object
	{
		public readonly List<Component> components = new List<Component> ();
		readonly bool asset;

		/// <summary>
		/// An asset (a prefab) is never in the scene: its scripts get no calls and it is never
		/// shown; its copies are scene objects.
		/// </summary>
		public GameObject (string name, bool asset = false)
		{
			this.name = name;
			this.asset = asset;
			if (!asset) {
				Engine.scene.Add (this);
			}
			AddComponent<Transform> ();
		}

		public Transform transform => GetComponent<Transform> ();

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add (component);
			if (!asset && component is MonoBehaviour script) {
				script.Call ("Awake");
			}
			return component;
		}

		public T GetComponent<T> () where T : Component
		{
			return components.OfType<T> ().FirstOrDefault ();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T> ();
		}

		internal virtual Component CopyTo (GameObject copy)
		{
			Component component = (Component)MemberwiseClone ();
			component.gameObject = copy;
			return component;
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal void Call (string method)
		{
			GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
		}
	}

	/// <summary>
	/// The scene and its frames, as the player drives them.
	/// </summary>
	public static class Engine
	{
		public static readonly List<GameObject> scene = new List<GameObject> ();
		internal static readonly List<(Object obj, float time)> pending = new List<(Object, float)> ();
		static float fixedTime;

		public static void Reset ()
		{
			scene.Clear ();
			pending.Clear ();
			AudioSource.log.Clear ();
			Time.time = fixedTime = 0;
		}

		/// <summary>
		/// Removes what is due to go, calls Start once before a script's first Update, FixedUpdate
		/// for each fixed step due, then Update and OnGUI; then time advances and the input of the
		/// frame is gone.
		/// </summary>
		public static void Frame ()
		{
			foreach ((Object obj, float time) in pending.Where (p => p.time <= Time.time).ToList ()) {
				if (obj is Component component) {
					component.gameObject.components.Remove (component);
				} else {
					scene.Remove ((GameObject)obj);
				}
				pending.Remove ((obj, time));
			}
			List<MonoBehaviour> scripts = scene.SelectMany (g => g.components.OfType<MonoBehaviour> ()).ToList ();
			foreach (MonoBehaviour script in scripts.Where (s => !s.started)) {
				script.started = true;
				script.Call ("Start");
			}
			for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime) {
				scripts.ForEach (s => s.Call ("FixedUpdate"));
			}
			scripts.ForEach (s => s.Call ("Update"));
			GUI.drawn.Clear ();
			scripts.ForEach (s => s.Call ("OnGUI"));
			Time.time += Time.deltaTime;
			Input.mouseDown = false;
			Input.keyDown = null;
		}
	}
}
