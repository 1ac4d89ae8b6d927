// A stand-in for the Unity engine: the camera and what is drawn. Nothing is rendered: each part
// keeps what it would draw, so that the player can print it.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Looks along +z from its object's position; fieldOfView is the vertical angle in degrees.
	/// Pixels count from the bottom left.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		public static Camera main => Engine.scene.Select (g => g.GetComponent<Camera> ()).FirstOrDefault (c => c != null);
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		float tangent => (float)Math.Tan (fieldOfView * Math.PI / 360);
		float aspect => (float)pixelWidth / pixelHeight;

		public Ray ScreenPointToRay (Vector3 pixel)
		{
			Vector3 through = new Vector3 ((pixel.x * 2 / pixelWidth - 1) * tangent * aspect, (pixel.y * 2 / pixelHeight - 1) * tangent, 1);
			return new Ray (transform.position, through);
		}

		/// <summary>
		/// The pixel where a point is seen; z is its depth in front of the camera.
		/// </summary>
		public Vector3 WorldToScreenPoint (Vector3 point)
		{
			Vector3 d = point - transform.position;
			return new Vector3 ((d.x / d.z / tangent / aspect + 1) * pixelWidth / 2, (d.y / d.z / tangent + 1) * pixelHeight / 2, d.z);
		}
	}

	public class Shader : Object
	{
		public static Shader Find (string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;

		public Material (Shader shader)
		{
			this.shader = shader;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material (Shader.Find ("Standard"));

		internal override Component CopyTo (GameObject copy)
		{
			Renderer renderer = (Renderer)base.CopyTo (copy);
			renderer.material = new Material (material.shader) { color = material.color };
			return renderer;
		}
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public float startWidth, endWidth;
		public Color startColor, endColor;

		public void SetVertexCount (int count) => Array.Resize (ref positions, count);
		public void SetPosition (int index, Vector3 position) => positions [index] = position;

		public void SetWidth (float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors (Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor;
	}

	public class Texture : Object
	{
	}
}
