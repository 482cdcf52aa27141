using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads the field background "{fieldFileName}.png" from the asset bundles and puts it on the
/// manager's BG image (DepthCanvas/BGImage). Term removes only the loader; the picture stays.
/// </summary>
public class AssetBGFile : MonoBehaviour
{
	public string pngFileName;

	bool isLoad;

	void Start()
	{
		StartCoroutine(LoadCoroutine());
	}

	IEnumerator LoadCoroutine()
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(pngFileName, typeof(Texture2D), true,
			(asset_name, asset) =>
			{
				Texture2D texture = asset as Texture2D;
				Manager manager = GetComponent<Manager>();
				if (texture == null)
				{
					Debug.LogError(string.Format("ASSET:{0}が見つかりません", pngFileName));
					Manager.assetErrorMessage = string.Format("ASSET:{0}が見つかりません", pngFileName);
				}
				else if (manager != null && manager.depthCanvasBG != null)
				{
					Image image = manager.depthCanvasBG.GetComponent<Image>();
					image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
					image.color = new Color(1f, 1f, 1f, 1f);
				}
				// The background is only scenery: a missing one is reported and the battle goes on.
				isLoad = true;
			});
	}

	public bool GetLoad()
	{
		return isLoad;
	}

	public void Term()
	{
		Destroy(this);
	}
}
