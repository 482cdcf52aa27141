/*
 * Loads the medal-tap effect prefab once from an asset bundle and replays it on demand. Start
 * builds the inherited task table and begins the load. The load callback sets up the instance and
 * its events, so isLoad becomes true on LoadedEvent and isPlayEnd on StoppedEvent. Play positions
 * the instance and arms PlayWait, which starts the effect after the delay.
 */
using UnityEngine;
using System.Collections;

public class MedalTapEffect : BaseLoadEffect
{
	public Manager manager;
	private float timer;

	//エフェクト再生完了フラグ
	private bool isPlayEnd;

	// Use this for initialization
	void Start()
	{
		// Destroys only this component, so with Manager.isNoSpark nothing is loaded.
		if(Manager.isNoSpark)
		{
			Destroy(this);
			return;
		}

		taskTable = new funcArray[(int)AssetEffectState.MaxLength];
		taskTable[(int)AssetEffectState.LoadWait].funcTable = LoadWait;
		taskTable[(int)AssetEffectState.PlayWait].funcTable = PlayWait;
		taskTable[(int)AssetEffectState.PlayLoop].funcTable = PlayLoop;
		taskTable[(int)AssetEffectState.Nothing].funcTable = Nothing;

		prefabName = "SPFXlc_medaltap";
		StartCoroutine(effectLoadCoroutine(string.Format("{0}.prefab",prefabName)));
	}

	// Update is called once per frame
	void Update()
	{
		taskTable[(int)assetEffectState].funcTable();
	}

	//すべてのファイルを開いたかどうか
	public bool IsLoad()
	{
		if(isLoad == false)
		{
			return false;
		}

		return true;
	}

	//エフェクト再生が完了したか
	public bool GetPlayEnd()
	{
		return isPlayEnd;
	}

	/// <summary>
	/// Fires once timer exceeds delayTime; with delay 0 it fires on the first frame with positive
	/// deltaTime. It plays the sound if seName is set, then parks in Nothing.
	/// </summary>
	public void PlayWait()
	{
		timer += Time.deltaTime;

		if(timer > delayTime)
		{
			if(seName != null)
			{
				SoundManager.GetInstance().PlaySE(seName,true);
			}
			spfxEff.Play();
			timer = 0f;
			assetEffectState = AssetEffectState.Nothing;
		}
	}


	//position vector3,delay 遅延時間(原則価：インターバル0.2)
	//どこのメダル上で発動するか。遅延時間を含む、再生タイミング
	public void Play(Vector3 vec,float delay = 0f)
	{
		// objEff exists only after the load callback, so Play needs the load to have finished.
		delayTime = delay;
		objEff.transform.position = vec;
		isPlayEnd = false;
		assetEffectState = AssetEffectState.PlayWait;
	}

	IEnumerator effectLoadCoroutine(string fileName)
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(
			fileName,
			typeof(GameObject), true, (asset_name, asset) => {
				// A missing asset is logged and recorded in Manager.assetErrorMessage, and then
				// this component removes itself.
				if (asset == null)
				{
					Debug.LogError( string.Format("ASSET:{0}が見つかりません",fileName), this.gameObject );
					Manager.assetErrorMessage = string.Format("ASSET:{0}が見つかりません",fileName);
					Destroy(this);
					return;
				}

				objEff = (GameObject)GameObject.Instantiate(asset as GameObject, Vector3.zero, Quaternion.identity);
				objEff.transform.localRotation = Quaternion.Euler(rotate);
				spfxEff = objEff.GetComponent<SPFX.SPFXInstance>();
				spfxEff.IsAutoRun = false;
				spfxEff.IsLoop = loop;
				spfxEff.DrawLayer = SPFX.eDrawLayer.BEFORE_GUI;

				//読み込み完了時
				spfxEff.LoadedEvent = (spfxObj) => {
					isLoad = true;
				};

				spfxEff.StoppedEvent = (spfxObj) => {
					isPlayEnd = true;
				};


			}
		);
	}



	//resourcesでprefab取得
	private void EffectLoad(string fileName)
	{
		// Builds the same instance, flags and events as the bundle callback, but from a Resources
		// path.
		GameObject prefab = (GameObject)Resources.Load(fileName);

		if(prefab == null)
		{
			Debug.LogError(string.Format("{0}がみつかりません",fileName));
			Debug.Break();
		}

		objEff = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		objEff.transform.localRotation = Quaternion.Euler(rotate);
		spfxEff = objEff.GetComponent<SPFX.SPFXInstance>();
		spfxEff.IsAutoRun = false;
		spfxEff.IsLoop = loop;
		spfxEff.DrawLayer = SPFX.eDrawLayer.BEFORE_GUI;

		//読み込み完了時
		spfxEff.LoadedEvent = (spfxObj) => {
			isLoad = true;
		};

		spfxEff.StoppedEvent = (spfxObj) => {
			isPlayEnd = true;
		};

	}

}
