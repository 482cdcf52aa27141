// Stand-in for the SPFX effect runtime (SPFXInstanceBase, SPFXCameraBase, SPFXSystem, eDrawLayer): no particles;
// an effect loads one frame after Load (at Start when IsAutoLoad), plays for PlayLength seconds of game time
// (times PlaySpeed), then, unless looping, stops and raises StoppedEvent.
using UnityEngine;

namespace SPFX
{
	public enum eDrawLayer
	{
		DrawLayer_Default,
		DrawLayer_UI,
		DrawLayer_GUI,
		GameObject,
		UI,
		GUI,
		BEFORE_GUI,
		POST_3D,
	}

	public static class SPFXSystem
	{
		// the runtime needs no set-up here
		public static void Initialize()
		{
		}
	}

	public class SPFXCameraBase : MonoBehaviour
	{
	}

	public class SPFXInstanceBase : MonoBehaviour
	{
		public delegate void OnLoadedEvent(object spfxObj);
		public delegate void OnPlayEndEvent(object spfxObj);

		// one play of an effect, in seconds of game time
		public const float PlayLength = 1f;

		public bool IsAutoLoad = true;
		public bool IsAutoRun = true;
		public bool IsLoop;
		public eDrawLayer DrawLayer;
		public float Opacity = 1f;
		public float PlaySpeed = 1f;
		public TextAsset VfxbAsset;
		public OnLoadedEvent LoadedEvent;
		public OnPlayEndEvent StoppedEvent;

		bool loading, loaded, loadedRaised, playing, ending;
		int loadFrame;
		float playTime;

		void Start()
		{
			if (IsAutoLoad && !loading && !loaded) Load();
		}

		public void Load()
		{
			loading = true;
			loadFrame = Time.frameCount;
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Unload()
		{
			loading = loaded = loadedRaised = playing = false;
		}

		public void Play()
		{
			playing = true;
			ending = false;
			playTime = 0f;
		}

		public void Stop()
		{
			if (!playing) return;
			playing = false;
			if (StoppedEvent != null) StoppedEvent(this);
		}

		public bool IsPlaying()
		{
			return playing;
		}

		// a trigger ends a looping effect after its current play
		public void KickTrigger(int trigger)
		{
			ending = true;
		}

		void Update()
		{
			if (loading && Time.frameCount > loadFrame)
			{
				loading = false;
				loaded = true;
				if (IsAutoRun) Play();
			}
			// the loaded event goes to whoever has set it by then (scripts set it right after making the effect)
			if (loaded && !loadedRaised && LoadedEvent != null)
			{
				loadedRaised = true;
				LoadedEvent(this);
			}
			if (!playing) return;
			playTime += Time.deltaTime * PlaySpeed;
			if (playTime < PlayLength) return;
			if (IsLoop && !ending)
			{
				playTime -= PlayLength;
				return;
			}
			Stop();
		}
	}
}
