using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Background music, sound effects and voices by file name. This build has no audio output: it
/// keeps what is playing (the current BGM, the sound effects started from a clip) and the mute
/// settings, and plays nothing.
/// </summary>
public class SoundManager : MonoBehaviour
{
	/// <summary>A sound as the manager tracks it.</summary>
	public class Sound
	{
		public string name;
		/// <summary>Seconds; 0 here, as no audio file is read.</summary>
		public float length;
		public bool loop;
		public bool isPlaying;

		public Sound(string name)
		{
			this.name = name;
		}
	}

	/// <summary>A loaded sound effect.</summary>
	public class SEData
	{
		public string name;
		public Sound clip;

		public SEData(string name)
		{
			this.name = name;
			clip = new Sound(name);
		}
	}

	private static SoundManager instance = null;

	/// <summary>The music playing now (name empty before the first PlayBGM).</summary>
	public Sound currentBGM = new Sound(string.Empty);
	public bool isMuteBGM = false;
	public bool isMuteSE = false;
	/// <summary>The last sound effect or voice asked for.</summary>
	public string lastSE = string.Empty;

	private readonly Dictionary<string, SEData> seTable = new Dictionary<string, SEData>();

	public static SoundManager GetInstance()
	{
		if (instance == null) {
			GameObject obj = new GameObject("SoundManager");
			DontDestroyOnLoad(obj);
			instance = obj.AddComponent<SoundManager>();
			// The mute settings chosen in the Other menu (BackupData, kept in PlayerPrefs).
			instance.isMuteBGM = PlayerPrefs.GetInt("muteBgm", 0) == 1;
			instance.isMuteSE = PlayerPrefs.GetInt("muteSe", 0) == 1;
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

	/// <summary>Starts the music after fadeTime seconds of fade; fromAssetBundle names where the file lives.</summary>
	public void PlayBGM(string name, float fadeTime = 0f, bool fromAssetBundle = false)
	{
		currentBGM = new Sound(name);
		currentBGM.loop = true;
		currentBGM.isPlaying = true;
	}

	public void StopBGM(float fadeTime)
	{
		currentBGM.isPlaying = false;
	}

	public SEData LoadSE(string name)
	{
		SEData se;
		if (!seTable.TryGetValue(name, out se)) {
			se = new SEData(name);
			seTable[name] = se;
		}
		return se;
	}

	public void PlaySE(string name, bool fromAssetBundle = false, bool loop = false)
	{
		lastSE = name;
	}

	/// <summary>Plays a loaded clip until StopSE (the looping effects are played so).</summary>
	public void PlaySE(Sound clip)
	{
		lastSE = clip.name;
		clip.isPlaying = true;
	}

	/// <summary>A sound effect or voice that lowers the music while it plays.</summary>
	public void PlaySeDucking(string name, bool isForce = false)
	{
		lastSE = name;
	}

	public bool isPlaySE(Sound clip)
	{
		return clip.isPlaying;
	}

	public void StopSE(Sound clip)
	{
		clip.isPlaying = false;
	}

	public void StopSE()
	{
		foreach (SEData se in seTable.Values) {
			se.clip.isPlaying = false;
		}
	}

	public void SetMuteBGM(bool mute)
	{
		isMuteBGM = mute;
	}

	public void SetMuteSE(bool mute)
	{
		isMuteSE = mute;
	}
}
