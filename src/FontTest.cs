/*
 * Draws rich-text X glyphs at sizes 5 to 245 in steps of 5, each labelled with its size, and wraps
 * to a new row when the next cell would pass the camera's pixel width.
 */
using UnityEngine;

public class FontTest : MonoBehaviour
{

		public GUISkin guiSkin;


		void OnGUI ()
		{
				GUI.skin = guiSkin;
				float x = 0;
				float y = 0;

				for (int i = 1; i<50; i++) {
						GUI.skin.GetStyle ("Label").alignment = TextAnchor.MiddleLeft;
						GUI.Label (new Rect (x, y, i * 5, i * 5), "<size=" + (i * 5) + ">X</size>");
						GUI.skin.GetStyle ("Label").alignment = TextAnchor.MiddleLeft;
						GUI.Label (new Rect (x, y, 100, 100), "<size=10>" + (i * 5) + "</size>");

						x += (i + 1) * 5;
						if (x + (i + 1) * 5 > GetComponent<Camera> ().pixelWidth) {
								y += (i + 1) * 5;
								x = 0;
						}
				}
		}
}
