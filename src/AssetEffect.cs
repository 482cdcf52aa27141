using System.Collections;
using SPFX;
using UnityEngine;

/// <summary>
/// A one-shot SPFX effect loaded from the asset bundles (prefabName "….prefab"). It loads at once,
/// plays after Play() and delayTime (with seName), follows spineChara when one is set, and removes
/// itself and its instance when the effect stops; callers wait for the component to be gone.
/// </summary>
public class AssetEffect : BaseLoadEffect
{
	void Start()
	{
		taskTable = new funcArray[(int)AssetEffectState.MaxLength];
		taskTable[(int)AssetEffectState.LoadWait].funcTable = LoadWait;
		taskTable[(int)AssetEffectState.PlayWait].funcTable = PlayWait;
		taskTable[(int)AssetEffectState.PlayLoop].funcTable = PlayLoop;
		taskTable[(int)AssetEffectState.Nothing].funcTable = Nothing;
		assetEffectState = AssetEffectState.LoadWait;

		StartCoroutine(effectLoadCoroutine(prefabName));
	}

	void Update()
	{
		taskTable[(int)assetEffectState].funcTable();
		if (playFlg)
		{
			delayTime -= Time.deltaTime;
			if (delayTime <= 0f)
			{
				delayTime = 0f;
			}
		}
	}

	IEnumerator effectLoadCoroutine(string fileName)
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(GameObject), true,
			(asset_name, asset) =>
			{
				if (asset == null)
				{
					Debug.LogError(string.Format("ASSET:{0}が見つかりません", fileName));
					Manager.assetErrorMessage = string.Format("ASSET:{0}が見つかりません", fileName);
					Destroy(this);
					return;
				}
				Vector3 vec = position;
				if (spineChara != null)
				{
					vec = spineChara.transform.position;
					vec.y += y_padding;
				}
				objEff = Instantiate(asset as GameObject, vec, Quaternion.identity);
				objEff.transform.SetScale(scale.x, scale.y, scale.z);
				objEff.transform.localRotation = Quaternion.Euler(rotate);
				spfxEff = objEff.GetComponent<SPFXInstance>();
				spfxEff.IsAutoRun = false;
				spfxEff.IsLoop = loop;
				if (gui)
				{
					spfxEff.DrawLayer = eDrawLayer.DrawLayer_UI;
				}
				spfxEff.LoadedEvent = delegate(object spfxObj)
				{
					isLoad = true;
					assetEffectState = AssetEffectState.PlayWait;
				};
				spfxEff.StoppedEvent = delegate(object spfxObj)
				{
					Term();
				};
			});
	}
}
