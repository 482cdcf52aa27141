/*
 * Plays one SPFX effect for a skill. Start creates the effect object from Resources or through an
 * asset-bundle coroutine, places it at the character's position or the origin, and hooks its load
 * and stop events. Update then drives a delegate-table state machine that waits for loading, waits
 * for the play flag and the delay, plays, and can move or follow the character. A finished move or
 * the effect's stop event ends in Term.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetLoader;

public class SkillEffect : MonoBehaviour
{
	public string prefabName;
	public Vector3 vecStart;
	public Vector3 vecEnd;
	public float moveTime;
	public bool tracking;
	public SpineChara spineChara;
	public float delayTime;
	public bool playFlg;
	public string seFile;
	public bool isResource;

	private GameObject objEff;
	private SPFX.SPFXInstance spfxEff;
	private float localTime;

	/// <summary>
	/// Holds one delegate per SkillEffectState, indexed by the enum's integer value; MaxLength
	/// sizes it, so a new state needs its own entry or Update calls a null delegate.
	/// </summary>
	private funcArray[] taskTable;

	public delegate void taskFunction();

	public enum SkillEffectState
	{
		LoadWait,
		PlayWait,
		PlayLoop,
		Nothing,
		MaxLength
	};

	private SkillEffectState skillEffectState;

	public struct funcArray
	{
		public taskFunction funcTable;
	};

	// Use this for initialization
	void Start ()
	{
		if( isResource == true )
		{
			Vector3 vec = Vector3.zero;
			if( spineChara != null )
			{
				vec = spineChara.transform.position;
			}

			UnityEngine.Object obj = Resources.Load( prefabName );
			if (obj == null)
			{
                Debug.LogError(string.Format("{0}がみつかりません", prefabName));
				Debug.Break();
			}
			objEff = (GameObject)Instantiate( obj, vec, Quaternion.identity );
			if (objEff == null)
			{
                Debug.LogError(string.Format("{0}がみつかりません", prefabName));
				Debug.Break();
			}

			spfxEff = objEff.GetComponent<SPFX.SPFXInstance>();
			spfxEff.IsAutoRun = false;

			// The state stays LoadWait until SPFX reports the effect has loaded; only then can
			// PlayWait start it.
			spfxEff.LoadedEvent = ( object spfxObj ) =>
			{
				skillEffectState = SkillEffectState.PlayWait;
			};

			spfxEff.StoppedEvent = ( object spfxObj ) =>
			{
				Term();
			};
		}
		else
		{
			StartCoroutine( SelfEffectLoadCoroutine(prefabName) );
		}

		taskTable = new funcArray[(int)SkillEffectState.MaxLength];
		taskTable[(int)SkillEffectState.LoadWait].funcTable = LoadWait;
		taskTable[(int)SkillEffectState.PlayWait].funcTable = PlayWait;
		taskTable[(int)SkillEffectState.PlayLoop].funcTable = PlayLoop;
		taskTable[(int)SkillEffectState.Nothing].funcTable = Nothing;

		skillEffectState = SkillEffectState.LoadWait;
	}

	/// <summary>
	/// スキルエフェクトの読み込み
	/// </summary>
	private IEnumerator SelfEffectLoadCoroutine(string fileName)
	{
		yield return AssetLoadManager.Instance.LoadAssetBundle( fileName, typeof(GameObject), true, delegate (string asset_name, UnityEngine.Object asset) {
			if( asset == null )
			{
                Debug.LogError(string.Format("ASSET:{0}が見つかりません", fileName), this);
                Manager.assetErrorMessage = string.Format("ASSET:{0}が見つかりません", fileName);
                return;
			}

			Vector3 vec = Vector3.zero;
			if (spineChara != null)
			{
				vec = spineChara.transform.position;
			}
			objEff = (GameObject)Instantiate( asset as GameObject, vec, Quaternion.identity );

			spfxEff = objEff.GetComponent<SPFX.SPFXInstance>();
			spfxEff.IsAutoRun = false;
			
			spfxEff.LoadedEvent = ( object spfxObj ) =>
			{
				skillEffectState = SkillEffectState.PlayWait;
			};
			
			spfxEff.StoppedEvent = ( object spfxObj ) =>
			{
				Term();
			};
		});
	}

	// Update is called once per frame
	void Update ()
	{
		// Runs the current state first and only then counts delayTime down, clamped at zero, so
		// PlayWait sees the delay left after earlier frames.
		taskTable[(int)skillEffectState].funcTable();

		delayTime -= Time.deltaTime;
		if( delayTime < 0 )
		{
			delayTime = 0;
		}
	}

	/// <summary>
	/// Destroys the effect object and this component only, not the GameObject the component is
	/// attached to.
	/// </summary>
	public void Term()
	{
		Destroy(objEff);
		Destroy(this);
	}

	private void LoadWait()
	{
	}

	private void PlayWait()
	{
		if(( playFlg == true )&&( delayTime <= 0 ))
		{
			if ( seFile != null )
			{
				SoundManager.GetInstance().PlaySeDucking(seFile);
			}
			spfxEff.Play();
			skillEffectState = SkillEffectState.PlayLoop;
		}
	}

	private void PlayLoop()
	{
		// A moveTime of zero or less skips the move, so the effect lasts until its stop event
		// fires.
		if( moveTime > 0 )
		{
			localTime += Time.deltaTime;

			// Vector3.Lerp clamps its factor to 0..1; with moveTime 0.5, localTime 0.25 puts the
			// effect halfway, and once localTime passes 0.5 the effect is unloaded and torn down.
			objEff.transform.position = Vector3.Lerp( vecStart, vecEnd, localTime / moveTime );
			if( localTime > moveTime )
			{
				skillEffectState = SkillEffectState.Nothing;
				spfxEff.Unload();
				Term();
				return;
			}
		}

		// Tracking runs after the move, so when both are set the position one unit above the
		// character wins for that frame.
		if (tracking)
		{
			Vector3 vec = spineChara.transform.position;
			vec.y += 1;
			objEff.transform.position = vec;
		}
	}

	private void Nothing()
	{
	}

	/// <summary>
	/// ロード後の再生
	/// </summary>
	public void Play()
	{
		playFlg = true;
	}
}
