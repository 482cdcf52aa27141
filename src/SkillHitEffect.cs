/*
 * Preloads the hit-effect prefabs for a set of skills and spawns them by prefab name. Start sizes
 * the parallel arrays to the skill id list, reads each skill's effect name and vertical offset
 * from master data, and starts one asset-bundle load per named effect. Each finished load stores
 * its prefab at its own index and increments a shared counter, which IsLoad compares against the
 * id count.
 */
using UnityEngine;
using System.Collections;
using AssetLoader;

public class SkillHitEffect : MonoBehaviour {

	public Manager manager;
	public long[] masterSkillIds;
	public GameObject[] objEffect;
	public string[] seFileName;
	public string[] prefabName;
	public float[] offsetY;
	private int loadCount;
	// Use this for initialization
	void Start () {
		// These public arrays are replaced here and are indexed in step with masterSkillIds.
		objEffect = new GameObject[masterSkillIds.Length];
		seFileName = new string[masterSkillIds.Length];
		prefabName = new string[masterSkillIds.Length];
		offsetY = new float[masterSkillIds.Length];
		for (int i = 0; i < masterSkillIds.Length; ++i) {
			//エフェクト名を引っ張ってくる
			string name = manager.appData.masterSkills[masterSkillIds[i]].targetEffectName;
			// Skills without an effect name are skipped and count as loaded.
			if (name == null || name == string.Empty) {
				objEffect[i] = null;
				loadCount++;
				continue;
			}
			prefabName[i] = name;
			offsetY[i] = manager.appData.masterSkills[masterSkillIds[i]].targetEffectOffsetY;
			//SPFXを読み込む
			StartCoroutine(LoadObjSkillAttackHitEffectCoroutine(string.Format("{0}.prefab",manager.appData.masterSkills[masterSkillIds[i]].targetEffectName), i));
		}
		
	}
	
	public bool IsLoad() {
		// Only true when every id has loaded or been skipped for having no effect name.
		if (loadCount == masterSkillIds.Length) return true;
		return false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// index ties each asynchronous result back to the slot of the skill that requested it, since
	/// loads can finish in any order.
	/// </summary>
	private IEnumerator LoadObjSkillAttackHitEffectCoroutine( string fileName , int index ) {
		
		yield return  AssetLoader.AssetLoadManager.Instance.LoadAssetBundle( fileName,
                                                 typeof( GameObject ),
                                                 true,
                                                 (string asset_name, UnityEngine.Object asset ) => {

			// A failed load never increments loadCount, so IsLoad stays false, and the component
			// removes itself.
			if ( asset == null )
			{
				Debug.LogError(string.Format("ASSET:{0}が見つかりません",fileName), gameObject);
				Manager.assetErrorMessage = string.Format("ASSET:{0}が見つかりません",fileName);
				Destroy(this);
				return;
			}
			
			objEffect[index] = (GameObject)asset;
			loadCount++;
			
		});
	}
	
	/// <summary>
	/// Returns a new instance of the first slot whose name matches, raised by that slot's offset,
	/// or null when no slot matches; skipped slots keep a null name.
	/// </summary>
	public GameObject GetInstantiateEffect(string prefabName, Vector3 pos) {		
		for (int i = 0; i < objEffect.Length; ++i)
		{
			if (prefabName == this.prefabName[i])
			{			
				pos.y += offsetY[i];
				return (GameObject)Instantiate(objEffect[i], pos, Quaternion.identity);
			}
		}
		return null;
	}
	
	public void Term() {
		Destroy(this);
	}
}
