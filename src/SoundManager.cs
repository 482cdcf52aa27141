using System.Collections.Generic;
using AssetLoader;
using UnityEngine;

/// <summary>
/// Background music, sound effects and voices by file name, played through AudioSource components on the
/// manager's own object: the music loops and fades in and out, a voice lowers the music while it plays, and
/// each sound effect takes a source that is free. A clip comes through the asset loader when the caller says
/// it is in the asset bundles, else from Resources, and is kept for the next time. The mute settings of the
/// Other menu (kept in PlayerPrefs) mute the sources.
/// </summary>
public class SoundManager : MonoBehaviour
{
	/// <summary>A loaded sound effect.</summary>
	public class SEData
	{
		public AudioClip clip;
	}

	/// <summary>The music's volume while a voice plays.</summary>
	const float DUCKING_VOLUME = 0.3f;

	private static SoundManager instance = null;

	/// <summary>The music's source.</summary>
	public AudioSource currentBGM;
	private AudioSource voice;
	private readonly List<AudioSource> seSources = new List<AudioSource>();
	private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
	/// <summary>The music asked for last (null after StopBGM): a clip that loads late plays only if still wanted.</summary>
	private string bgmName;
	/// <summary>The music's volume before ducking, the volume it fades to, and the seconds a whole fade takes.</summary>
	private float level, levelTarget, fadeTime;

	public static SoundManager GetInstance()
	{
		if (instance == null) {
			GameObject obj = new GameObject("SoundManager");
			DontDestroyOnLoad(obj);
			instance = obj.AddComponent<SoundManager>();
			instance.currentBGM = obj.AddComponent<AudioSource>();
			instance.voice = obj.AddComponent<AudioSource>();
			// The mute settings chosen in the Other menu (BackupData, kept in PlayerPrefs).
			instance.currentBGM.mute = PlayerPrefs.GetInt("muteBgm", 0) == 1;
			instance.voice.mute = PlayerPrefs.GetInt("muteSe", 0) == 1;
		}
		return instance;
	}

	/// <summary>Makes sure the manager exists (each scene's entry calls it).</summary>
	public static void Load()
	{
		GetInstance();
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	void Update()
	{
		if (fadeTime > 0f) {
			level = Mathf.MoveTowards(level, levelTarget, Time.unscaledDeltaTime / fadeTime);
		}
		ApplyLevel();
	}

	private void ApplyLevel()
	{
		currentBGM.volume = level * (voice.isPlaying ? DUCKING_VOLUME : 1f);
		if (level <= 0f && levelTarget <= 0f) {
			currentBGM.Stop();
		}
	}

	private void FadeTo(float target, float time)
	{
		levelTarget = target;
		fadeTime = time;
		if (time <= 0f) {
			level = target;
		}
		ApplyLevel();
	}

	/// <summary>Calls back with the clip of that name (null if there is none): through the asset loader when
	/// fromAssetBundle is true (one the bundles lack is looked for in Resources), else from Resources.</summary>
	private void LoadClip(string name, bool fromAssetBundle, System.Action<AudioClip> onLoaded)
	{
		AudioClip clip;
		if (clips.TryGetValue(name, out clip) || !fromAssetBundle) {
			onLoaded(clip ?? KeepClip(name, null));
			return;
		}
		AssetLoadManager.Instance.LoadAssetBundle(name, typeof(AudioClip), true, (asset_name, asset) => onLoaded(KeepClip(name, asset as AudioClip)));
	}

	private AudioClip KeepClip(string name, AudioClip clip)
	{
		clips[name] = clip ?? Resources.Load<AudioClip>(name);
		return clips[name];
	}

	private void Play(AudioSource source, AudioClip clip, bool loop)
	{
		if (clip == null) {
			return;
		}
		source.Stop();
		source.clip = clip;
		source.loop = loop;
		source.Play();
	}

	/// <summary>A sound effect source that is not playing, added when all are.</summary>
	private AudioSource FreeSource()
	{
		AudioSource source = seSources.Find(s => !s.isPlaying);
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
			source.mute = voice.mute;
			seSources.Add(source);
		}
		return source;
	}

	/// <summary>Starts the music over, looped, fading in over fadeTime seconds; fromAssetBundle names where the file lives.</summary>
	public void PlayBGM(string name, float fadeTime = 0f, bool fromAssetBundle = false)
	{
		bgmName = name;
		LoadClip(name, fromAssetBundle, clip => {
			if (bgmName == name && clip != null) {
				level = 0f;
				FadeTo(1f, fadeTime);
				Play(currentBGM, clip, true);
			}
		});
	}

	/// <summary>Fades the music out over fadeTime seconds, then stops it.</summary>
	public void StopBGM(float fadeTime)
	{
		bgmName = null;
		FadeTo(0f, fadeTime);
	}

	/// <summary>A sound effect from Resources, for a caller that needs its clip.</summary>
	public SEData LoadSE(string name)
	{
		SEData se = new SEData();
		LoadClip(name, false, clip => se.clip = clip);
		return se;
	}

	public void PlaySE(string name, bool fromAssetBundle = false, bool loop = false)
	{
		LoadClip(name, fromAssetBundle, clip => Play(FreeSource(), clip, loop));
	}

	/// <summary>Plays a loaded clip until StopSE (the looping effects are played so).</summary>
	public void PlaySE(AudioClip clip)
	{
		Play(FreeSource(), clip, true);
	}

	/// <summary>A voice (or a jingle) that lowers the music while it plays; isForce takes it through the asset
	/// loader, as Drama asks for a downloaded script's voices.</summary>
	public void PlaySeDucking(string name, bool isForce = false)
	{
		LoadClip(name, isForce, clip => Play(voice, clip, false));
	}

	public bool isPlaySE(AudioClip clip)
	{
		return seSources.Exists(s => s.clip == clip && s.isPlaying);
	}

	public void StopSE(AudioClip clip)
	{
		foreach (AudioSource source in seSources) {
			if (source.clip == clip) {
				source.Stop();
			}
		}
	}

	/// <summary>Stops every sound effect and the voice.</summary>
	public void StopSE()
	{
		voice.Stop();
		foreach (AudioSource source in seSources) {
			source.Stop();
		}
	}

	public void SetMuteBGM(bool mute)
	{
		currentBGM.mute = mute;
	}

	/// <summary>Mutes the sound effects and the voice.</summary>
	public void SetMuteSE(bool mute)
	{
		voice.mute = mute;
		foreach (AudioSource source in seSources) {
			source.mute = mute;
		}
	}
}
