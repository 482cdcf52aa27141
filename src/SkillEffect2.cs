/*
 * Runs the same load, wait, play and move state machine as the other skill effect, but the effect
 * object is handed in through objEff instead of being loaded here. Every position used also gets
 * offsetY added to its height.
 */
using UnityEngine;
using AssetLoader;

public class SkillEffect2 : MonoBehaviour
{
	public Vector3 vecStart;
	public Vector3 vecEnd;
	public float moveTime;
	public bool tracking;
	public SpineChara spineChara;
	public float delayTime;
	public bool playFlg;
	public string seFile;
	public float offsetY;
	
	/// <summary>
	/// Must be assigned before Start, which reads its SPFX component; Term destroys it.
	/// </summary>
	public GameObject objEff;
	private SPFX.SPFXInstance spfxEff;
	private float localTime;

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
		
		taskTable = new funcArray[(int)SkillEffectState.MaxLength];
		taskTable[(int)SkillEffectState.LoadWait].funcTable = LoadWait;
		taskTable[(int)SkillEffectState.PlayWait].funcTable = PlayWait;
		taskTable[(int)SkillEffectState.PlayLoop].funcTable = PlayLoop;
		taskTable[(int)SkillEffectState.Nothing].funcTable = Nothing;
		
		skillEffectState = SkillEffectState.LoadWait;
	}
	
	// Update is called once per frame
	void Update ()
	{
		taskTable[(int)skillEffectState].funcTable();
		
		delayTime -= Time.deltaTime;
		if( delayTime < 0 )
		{
			delayTime = 0;
		}

		// Logs every frame while the SPFX instance reports that it is playing.
		if ( spfxEff.IsPlaying() )
		{
			Debug.Log(string.Format("GameObject:{0} IsPlaying true", gameObject));
		}
	}
	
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
		if( moveTime > 0 )
		{
			localTime += Time.deltaTime;

			// Works on copies so vecStart and vecEnd keep their values; adding offsetY to the
			// fields would raise the path again each frame.
			Vector3 vecS = vecStart;
			Vector3 vecE = vecEnd;
			vecS.y += offsetY;
			// The end height is vecEnd.y plus offsetY, like the start point.
			vecE.y += offsetY;
			objEff.transform.position = Vector3.Lerp( vecS, vecE, localTime / moveTime );
			if( localTime > moveTime )
			{
				skillEffectState = SkillEffectState.Nothing;
				spfxEff.Unload();
				Term();
				return;
			}
		}
		
		// Follows the character at offsetY above its position and overrides any move position set
		// earlier in the same frame.
		if (tracking)
		{
			Vector3 vec = spineChara.transform.position;
			vec.y += offsetY;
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
