/*
 * A shared palette of eight colours; bodies store an index into this list, and the controller
 * looks colours up by that index.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Colors
{
	public static List<Color> color = new List<Color>();
	
	static Colors( ) {
		color.Add (Color.red);
		color.Add (Color.green);
		color.Add (Color.blue);
		color.Add (Color.yellow);
		color.Add (Color.white);
		color.Add (Color.cyan);
		color.Add (Color.gray);
		color.Add (Color.magenta);
	}
}
