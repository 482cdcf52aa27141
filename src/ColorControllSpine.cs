/*
 * Fades a Spine skeleton's tint linearly from its values at Start to targetColor over playTime
 * seconds, then Term writes the exact target and removes the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorControllSpine : MonoBehaviour
{
	public Spine.Skeleton skeleton;
	
	public float playTime;    // ｐｌａｙｔｉｍｅ後に終了
	public Color targetColor;    // 目標の色
	
	private Color startColor;    // 初期色
	private float timer;    // 時間取得用
	private Color setColor;    // 色決定用
	
	void Start()
	{
		startColor = new Color(skeleton.r,skeleton.g,skeleton.b,skeleton.a);
		setColor = new Color(skeleton.r,skeleton.g,skeleton.b,skeleton.a);
	}
	
	void Update()
	{
		// 線形補間（再生時間，経過時間，初期の色，目標の色）
		setColor.r = Mathf.Lerp(startColor.r, targetColor.r, timer / playTime);
		setColor.g = Mathf.Lerp(startColor.g, targetColor.g, timer / playTime);
		setColor.b = Mathf.Lerp(startColor.b, targetColor.b, timer / playTime);
		setColor.a = Mathf.Lerp(startColor.a, targetColor.a, timer / playTime);
		
		// The skeleton holds its tint as separate r, g, b, a fields, so each channel is copied
		// back one by one.
		skeleton.r = setColor.r;
		skeleton.g = setColor.g;
		skeleton.b = setColor.b;
		skeleton.a = setColor.a;

		timer += Time.deltaTime;
		
		if (timer >= playTime)
		{
			Term();
		}
	}

	public void Term()
	{
		skeleton.r = targetColor.r;
		skeleton.g = targetColor.g;
		skeleton.b = targetColor.b;
		skeleton.a = targetColor.a;
		Destroy(this);
	}
}
