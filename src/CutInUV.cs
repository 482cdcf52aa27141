/*
 * Scrolls the background textures of two quads under the cut-in camera for two seconds. Start
 * finds Quad1 and Quad2, shows them and takes their materials, Update shifts each offset, and Term
 * hides both quads and removes the component.
 */
using UnityEngine;

public class CutInUV : MonoBehaviour
{
	// マネージャのインスタンス
	public Manager manager;

	// カットインに使われるプレーン、後で用意する。
	private Transform quad1;
	private Transform quad2;

	// 上記二つのマテリアルを格納する場所
	private Material catInMaterial1;
	private Material catInMaterial2;

	// 入力用の数字
	private float uv;

	// タイマー
	private float timer;

	void Start()
	{
		// カメラの子要素検索
		quad1 = manager.cutInCamera.transform.FindChild("Quad1");
		quad1.gameObject.SetActive(true);
		// プレーンのマテリアル
		catInMaterial1 = quad1.GetComponent<MeshRenderer>().material;

		// カメラの子要素検索
		quad2 = manager.cutInCamera.transform.FindChild("Quad2");
		quad2.gameObject.SetActive(true);
		// プレーンのマテリアル
		catInMaterial2 = quad2.GetComponent<MeshRenderer>().material;
	}

	void Update()
	{
		// タイマー
		timer += Time.deltaTime;

		// ２秒経過で終了
		if (timer > 2f)
		{
			Term();
			return;
		}

		// カットインの背景のテクスチャを動かす処理
		Vector2 addTexture;

		addTexture = catInMaterial1.mainTextureOffset;
		// The offset grows by 0.15 per frame, not per second, so scroll speed follows the frame
		// rate; e.g. at 60 frames per second it moves 9 units each second.
		addTexture.x += 0.15f;
		catInMaterial1.mainTextureOffset = addTexture;

		addTexture = catInMaterial2.mainTextureOffset;
		addTexture.x += 0.15f;
		catInMaterial2.mainTextureOffset = addTexture;
	}

	private void Term()
	{
		quad1.gameObject.SetActive(false);
		quad2.gameObject.SetActive(false);
		Destroy(this);
	}
}
