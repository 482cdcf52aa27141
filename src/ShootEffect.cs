/*
 * Drives a projectile effect that flies from the owning character to a target and then plays a
 * second, attribute-specific impact effect at the target. Start builds a table of per-frame state
 * handlers and starts two asset-bundle loads, one for the projectile prefab and one for the impact
 * prefab chosen by attribute. IsLoad reports true only after both SPFX instances have raised their
 * loaded events. Play arms the projectile and switches to PlayWait, which waits out the delay,
 * starts the sound and the effect, then hands over to PlayLoop to move it for 0.2 seconds.
 * Stopping the projectile fires its StoppedEvent, which places and plays the impact effect, and
 * Term destroys both spawned objects and the component.
 */
using UnityEngine;
using System.Collections;
using AssetLoader;

public class ShootEffect : BaseLoadEffect
{
	public Manager manager;
	/// <summary>
	/// Indexes the three-name list in Start, so 0, 1 and 2 select fire, water and wind; any other
	/// value throws an index exception there.
	/// </summary>
	public int attribute;
	public float offsetY;
	private float timer;
	private SpineChara targetSpine;
	private GameObject objDxEff;
	private SPFX.SPFXInstance spfxDxEff;
	/// <summary>
	/// Set by the impact effect's loaded event; together with the inherited isLoad it gates IsLoad.
	/// </summary>
	private bool isDxLoad;
	
	private static SPFX.SPFXInstanceBase.OnPlayEndEvent ib;
	
	void Start()
	{
		// When the static no-spark flag is set, the component removes itself before any table or
		// load is set up.
		if (Manager.isNoSpark) {
			Destroy(this);
			return;
		}
		// Sized by the MaxLength enum member, so every state index that Update can reach needs a
		// handler here.
		taskTable = new BaseLoadEffect.funcArray[(int)AssetEffectState.MaxLength];
		taskTable[(int)AssetEffectState.LoadWait ].funcTable		= LoadWait;
		taskTable[(int)AssetEffectState.PlayWait ].funcTable		= PlayWait;
		taskTable[(int)AssetEffectState.PlayLoop	 ].funcTable		= PlayLoop;
		taskTable[(int)AssetEffectState.Nothing].funcTable    = Nothing;
		
		string[] list = { "fire", "water", "wind" };
		
		StartCoroutine(effectLoadCoroutine(string.Format("{0}.prefab", prefabName	)));
		StartCoroutine(effectDxLoadCoroutine(string.Format("SPFXlc_dk_magic_{0}.prefab", list[attribute])));
		
		// Idles in Nothing until Play is called, while the two loads finish asynchronously in
		// their coroutines.
		assetEffectState = AssetEffectState.Nothing;
	}

	void Update()
	{
		taskTable[(int)assetEffectState].funcTable();
	}

	public bool IsLoad()
	{
		if (!isLoad) {
			return false;
		}
		
		if (!isDxLoad) {
			return false;
		}
		
		return true;
	}
	
	public void PlayWait()
	{
		timer += Time.deltaTime;	
		
		// Example: with a delay of 0.3, the effect starts on the first frame whose accumulated
		// time passes 0.3, and the timer reset lets PlayLoop time its flight from zero.
		if (timer > delayTime) {
			if (null != seName) {
				SoundManager.GetInstance().PlaySE(seName, true, false);
			}			
			spfxEff.Play();
			timer = 0.0f;
			assetEffectState = AssetEffectState.PlayLoop;	
		}
	}

	public void PlayLoop()
	{
		//浮く敵にあてれるように設計を若干変えました
		timer += Time.deltaTime;
		// Both ends are recomputed every frame, so a target that moves during the flight is still
		// tracked, and the same vertical offset is added to both ends.
		Vector3 startPos = spineChara.vecBasePosition;
		Vector3 endPos = targetSpine.transform.position;
		startPos.y += offsetY;
		endPos.y += offsetY;
		
		Vector3 pos;
		// Lerp clamps its fraction to 1, so the effect reaches the target at 0.2 seconds; at 0.1
		// seconds it is halfway.
		pos = Vector3.Lerp(startPos, endPos, timer/0.2f);
		
		objEff.transform.SetPos(pos.x, pos.y, pos.z);
		if (timer > 0.2f) {
			timer = 0.0f;
			// Stopping raises the projectile's StoppedEvent, which moves the impact effect onto
			// the target and plays it.
			spfxEff.Stop();
			assetEffectState = AssetEffectState.Nothing;
		}
	}

	public void Play(Vector3 vec, float delay = 0.0f, SpineChara targetSpine = null)
	{
		// The delay and target are stored before the state switch, so the next Update starts
		// PlayWait with both in place.
		delayTime = delay;
		this.targetSpine = targetSpine;
		assetEffectState = AssetEffectState.PlayWait;
		vec.y += offsetY;
		objEff.gameObject.transform.SetPos(vec.x, vec.y, vec.z);
		// A target flagged as enemy mirrors the projectile on X so that it faces the other way.
		if (targetSpine.isEnemy) {
			objEff.gameObject.transform.SetScale(-1.0f, 1.0f, 1.0f);
		}
	}
	
	public void SetPos(Vector3 vec) {
		vec.y = offsetY;
		objEff.gameObject.transform.SetPos(vec.x, vec.y, vec.z);
	}
	
	private IEnumerator effectLoadCoroutine( string fileName ) {
		
		yield return  AssetLoader.AssetLoadManager.Instance.LoadAssetBundle( fileName,
                                                 typeof( GameObject ),
                                                 true,
                                                 (string asset_name, UnityEngine.Object asset ) => {

			// On a missing asset the error is logged and published through Manager's static
			// message, and the component removes itself, so isLoad never becomes true.
			if ( asset == null )
			{
				Debug.LogError(string.Format("ASSET:{0}が見つかりません",fileName), gameObject);
				Manager.assetErrorMessage = string.Format("ASSET:{0}が見つかりません",fileName);
				Destroy(this);
				return;
			}
			
			objEff = (GameObject)Instantiate(asset as GameObject, Vector3.zero, Quaternion.identity);
			objEff.transform.SetScale(scale.x, scale.y, scale.z);
			// Only the prefab with this exact name is turned to -180 degrees about Y, and the
			// change is written into the inherited rotate value before it is applied.
			if (prefabName == "SPFXlc_bow_normal") {
				rotate.y = -180;
			}
			objEff.transform.localRotation = Quaternion.Euler(rotate);
			objEff.name = string.Format("{0}{1}", objEff.name, gameObject.name);
			spfxEff = objEff.GetComponent<SPFX.SPFXInstance>();
			// Auto-run is off, so nothing plays until PlayWait calls Play.
			spfxEff.IsAutoRun = false;
			spfxEff.IsLoop = loop;
			spfxEff.LoadedEvent = (spfxObj) => {
				isLoad = true;
			};
			// Runs when the projectile stops at the end of PlayLoop; it needs both the impact
			// object and a target, otherwise nothing follows.
			spfxEff.StoppedEvent = (spfxObj) => {
				if (null != objDxEff && null != targetSpine) {
					objDxEff.transform.SetPos(targetSpine.transform.position.x, targetSpine.transform.position.y,targetSpine.transform.position.z);
					spfxDxEff.Play();
				}
			};
		});
	}
	
	private void EffectLoad(string fileName)
	{
		UnityEngine.Object e = Resources.Load(fileName);
		
		if (e == null) {
			Debug.LogError(string.Format("{0}がみつかりません", fileName));
			Debug.Break();
		}
		
		objEff = (GameObject)Instantiate(e, Vector3.zero, Quaternion.identity);
		objEff.transform.SetScale(scale.x, scale.y, scale.z); 
		if (prefabName == "SPFXlc_bow_normal") {
			rotate.y = -180;
		}
		objEff.transform.localRotation = Quaternion.Euler(rotate);
		spfxEff = objEff.GetComponent<SPFX.SPFXInstance>();
		spfxEff.IsAutoRun = false;
		spfxEff.IsLoop = loop;
		if (gui) {
			spfxEff.DrawLayer = SPFX.eDrawLayer.DrawLayer_GUI;
		}
		
		spfxEff.LoadedEvent = (spfxObj) => {
			isLoad = true;
		};
		
		spfxEff.StoppedEvent = (spfxObj) => {
			if (null != objDxEff && null != targetSpine) {
				objDxEff.transform.SetPos(targetSpine.transform.position.x, targetSpine.transform.position.y,targetSpine.transform.position.z);
				spfxDxEff.Play();
			}
		};
	}
	private IEnumerator effectDxLoadCoroutine( string fileName ) {
		
		yield return  AssetLoader.AssetLoadManager.Instance.LoadAssetBundle( fileName,
                                                 typeof( GameObject ),
                                                 true,
                                                 (string asset_name, UnityEngine.Object asset ) => {

			if ( asset == null )
			{
				Debug.LogError(string.Format("ASSET:{0}が見つかりません",fileName), gameObject);
				Manager.assetErrorMessage = string.Format("ASSET:{0}が見つかりません",fileName);
				Destroy(this);
				return;
			}
			
			// The impact effect reuses the inherited scale, rotation and loop setting, and rotate
			// is read when this callback runs, so if the projectile load has already set Y to
			// -180, the impact effect gets that rotation too.
			objDxEff = (GameObject)Instantiate(asset as GameObject, Vector3.zero, Quaternion.identity);
			objDxEff.transform.SetScale(scale.x, scale.y, scale.z);
			objDxEff.transform.localRotation = Quaternion.Euler(rotate);
			objDxEff.gameObject.name = string.Format("{0}{1}", objDxEff.name, gameObject.name);
			spfxDxEff = objDxEff.GetComponent<SPFX.SPFXInstance>();
			spfxDxEff.IsAutoRun = false;
			spfxDxEff.IsLoop = loop;
			spfxDxEff.LoadedEvent = (spfxObj) => {
				isDxLoad = true;
			};
			// Empty handler, so the impact effect triggers nothing further when it ends.
			spfxDxEff.StoppedEvent = (spfxObj) => {
			};
		});
	}
	
	private void EffectDxLoad(string fileName)
	{
		UnityEngine.Object e = Resources.Load(fileName);
		
		if (e == null) {
			Debug.LogError(string.Format("{0}がみつかりません", fileName));
			Debug.Break();
		}
		
		objDxEff = (GameObject)Instantiate(e, Vector3.zero, Quaternion.identity);
		objDxEff.transform.SetScale(scale.x, scale.y, scale.z);
		objDxEff.transform.localRotation = Quaternion.Euler(rotate);
		spfxDxEff = objDxEff.GetComponent<SPFX.SPFXInstance>();
		spfxDxEff.IsAutoRun = false;
		spfxDxEff.IsLoop = loop;
		if (gui) {
			spfxDxEff.DrawLayer = SPFX.eDrawLayer.DrawLayer_GUI;
		}
		
		spfxDxEff.LoadedEvent = (spfxObj) => {
			isDxLoad = true;
		};

		spfxDxEff.StoppedEvent = (spfxObj) => {
		};
	}
	
	/// <summary>
	/// Either object can still be null if its load has not finished or has failed, which is why
	/// each one is checked.
	/// </summary>
	public void Term() {
		if (null != objEff) {
			Destroy(objEff);
		}
		if (null != objDxEff) {
			Destroy(objDxEff);
		}
		Destroy(this);
	}
}
