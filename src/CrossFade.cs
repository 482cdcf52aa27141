/*
 * Captures the full screen once into a texture and shows it as a sprite on spriteObject. Update
 * advances state 0, 1, 2 to start one coroutine, which reads pixels after the frame finishes.
 */
using UnityEngine;
using System.Collections;
using Ionic.Zlib;

public class CrossFade : MonoBehaviour
{
	public GameObject spriteObject;
	Texture2D texture2D;
	Sprite texture_sprite;
	RenderTexture renderTexture;
	int state;
	void Start ()
	{
		state = 0;
		texture2D = new Texture2D (Screen.width, Screen.height, TextureFormat.ARGB32, false);
		Debug.Log (string.Format ("{0},{1}", Screen.width, Screen.height));
	}
	
	void Update ()
	{
		// The first Update only advances state, so a frame renders before capture.
		if (state == 0) {
			state = 1;
			return;
		}
		if (state == 1) {
			state = 2;
			StartCoroutine (CaptureAtEndOfFrame ());
			return;
		}
	}

	private IEnumerator CaptureAtEndOfFrame ()
	{
		// Reading before end of frame could capture a partly drawn frame.
		yield return new WaitForEndOfFrame ();
		texture2D.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0); 
		texture2D.Apply (); 
		// A zero pivot anchors the sprite's bottom-left corner at the object's origin.
		texture_sprite = Sprite.Create (texture2D, new Rect (0, 0, Screen.width, Screen.height), Vector2.zero);
		var renderer = spriteObject.GetComponent<SpriteRenderer> ();
		renderer.sprite = texture_sprite;
	}
	
	void Term ()
	{
	}
}
