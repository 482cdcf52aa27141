/*
 * Plays a fixed movie file full-screen on start, aspect-fit on black, stoppable by any touch.
 */
using UnityEngine;

public class Movie : MonoBehaviour {

	void Awake () {
	}

	void Start() {
        Movie.PlayMovie("test.mp4");
    }

	void Update () {
	}

	public static void PlayMovie(string file_name) {
		Handheld.PlayFullScreenMovie (file_name, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
	}
}
