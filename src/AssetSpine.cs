using System.Collections;
using UnityEngine;

/// <summary>
/// Loads one unit's Spine prefab, from the asset bundles ("{spineFileName}.prefab") or, for the
/// tutorial, from Resources (resourceName). isLoad turns true once assetSpine holds the prefab.
/// </summary>
public class AssetSpine : MonoBehaviour
{
	public string prefabName;
	public string resourceName;
	public bool isTuto;
	public bool isLoad;
	public GameObject assetSpine;

	void Start()
	{
		if (isTuto)
		{
			assetSpine = Resources.Load(resourceName) as GameObject;
			Loaded(resourceName);
			return;
		}
		StartCoroutine(LoadCoroutine());
	}

	IEnumerator LoadCoroutine()
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(prefabName, typeof(GameObject), true,
			(asset_name, asset) =>
			{
				assetSpine = asset as GameObject;
				Loaded(prefabName);
			});
	}

	void Loaded(string name)
	{
		// A missing prefab is reported like the effect loaders do, and isLoad stays false: the
		// manager then waits (showing the message) instead of instantiating nothing.
		if (assetSpine == null)
		{
			Debug.LogError(string.Format("ASSET:{0}が見つかりません", name));
			Manager.assetErrorMessage = string.Format("ASSET:{0}が見つかりません", name);
			return;
		}
		isLoad = true;
	}

	public GameObject getInstanceSpine()
	{
		return Instantiate(assetSpine);
	}

	public void Term()
	{
		Destroy(this);
	}
}
