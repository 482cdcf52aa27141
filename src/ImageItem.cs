using UnityEngine;
using UnityEngine.UI;

/// <summary>An item or medal picture in the battle's reward lists, loaded from the asset bundles.</summary>
public class ImageItem : MonoBehaviour
{
	/// <summary>The battle manager, for the list's tap handling.</summary>
	public Manager manager;
	public string fileName = string.Empty;

	public void SetTexture(string fileName)
	{
		this.fileName = fileName;
		StartCoroutine(LoadTexture(fileName));
	}

	private System.Collections.IEnumerator LoadTexture(string fileName)
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(Texture2D), true, (assetName, asset) => {
			Texture2D texture = asset as Texture2D;
			if (texture != null) {
				GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			}
		});
	}
}
