/*
 * A pooled body that, while active, is pulled toward the world origin on every physics step and
 * draws its predicted path with a line renderer. Activate and DeActivate show or hide it and its
 * trail instead of destroying it. SetColor takes a palette entry from Colors for the body and a
 * quarter-bright trail. FixedUpdate moves the body through UpdatePosition, then rebuilds the trail
 * from the new position.
 */
using UnityEngine;

enum ASTORIDSTATES
{
		ACTIVE,
		INACTIVE
}


public class AstoridScript : MonoBehaviour
{
		private ASTORIDSTATES state;
		public int color { get; set; }
		private int points;
		public int Points {	get{return points;} set{points = value;} }

		private Vector3 velocity;
		public Vector3 Velocity { get {return velocity;} set{velocity = value;} }
		private LineRenderer lineRendere;
		private Color baseColor;
		private int lengthOfLineRenderer = 25;

		#region Unity Methods
		void Awake ()
		{
				state = ASTORIDSTATES.INACTIVE;
				lineRendere = gameObject.AddComponent<LineRenderer> ();
				lineRendere.material = new Material (Shader.Find ("Custom/LinerendereShader"));
				lineRendere.SetVertexCount (lengthOfLineRenderer);
				lineRendere.SetWidth (0.1f, 0);
		}

		public void Activate ()
		{
				state = ASTORIDSTATES.ACTIVE;
				GetComponent<Renderer> ().enabled = true;
				lineRendere.SetVertexCount (lengthOfLineRenderer);
		}

		public void DeActivate ()
		{
				state = ASTORIDSTATES.INACTIVE;
				GetComponent<Renderer> ().enabled = false;
				// With zero vertices the trail draws nothing until Activate restores all 25.
				lineRendere.SetVertexCount (0);
		}

		public bool IsActive ()
		{
				return state == ASTORIDSTATES.ACTIVE;
		}

		public void SetColor (int colorIndex)
		{
				color = colorIndex;
				Color c = Colors.color [colorIndex];
				GetComponent<Renderer> ().material.color = c;
				baseColor = c;
				c *= 0.25f;
				lineRendere.SetColors (c, c);
		}

		void FixedUpdate ()
		{
				if (state == ASTORIDSTATES.ACTIVE) {
						UpdatePosition ();


						Vector3 tailVelocity = velocity;
						Vector3 currentPosition = transform.position;
			
						for (int i = 0; i<lengthOfLineRenderer; i++) {
                            // Repeats the pull from UpdatePosition on a copy of the velocity for
                            // 25 steps, without the 0.35 cap, so the line shows where the body is
                            // heading.
                            Vector3 deltavelocity = currentPosition / currentPosition.sqrMagnitude * Time.fixedDeltaTime;
								tailVelocity -= deltavelocity;
								currentPosition += tailVelocity;
								lineRendere.SetPosition (i, currentPosition );
						}
				}
		}

		public void UpdatePosition ()
		{
				// The pull has size 1/distance per second toward the origin, so at distance 2 the
				// velocity drops by 0.5*fixedDeltaTime on each step.
				Vector3 deltavelocity = transform.position / transform.position.sqrMagnitude * Time.fixedDeltaTime;
				velocity -= deltavelocity;

				if (velocity.magnitude > 0.35f) {
						velocity = velocity.normalized * 0.35f;
				}
				transform.position += velocity;
				if (transform.position.z > 0) {
						// Fades with depth: z up to 2 keeps full colour, z=3 gives half and z≥4
						// gives black.
						Color c = baseColor * Mathf.Clamp (1 - (transform.position.z - 2) * 0.5f, 0, 1);
						transform.GetComponent<Renderer> ().material.color = c;
						lineRendere.SetColors (c * 0.25f, c * 0.25f);
				}
		}
		#endregion
}
