/*
 * Fades a Text's color and the effect colors of an Outline and a Shadow together, from their Start
 * values to separate targets over playTime seconds. Each of the three is optional: a null
 * reference skips it in Start, Update and Term alike. All three share one timer and one
 * interpolation factor, so they arrive together, and Term snaps each present one to its target and
 * removes the component.
 */
using UnityEngine;
using UnityEngine.UI;

// 複数のテキストを同時に指定の色にグラデーションするスクリプト
// シャドウ、アウトラインに関してもグラデーションしている

public class ColorControllText : MonoBehaviour
{
	public float playTime;    // ｐｌａｙｔｉｍｅ後に終了
	public Text text;    // カラー変更するテキスト
	public Color targetTextColor;    // テキストの目標の色
	public Outline outline;    // カラー変更するアウトライン
	public Color targetOutlineColor;    // アウトラインの目標の色
	public Shadow shadow;    // カラー変更するシャドウ
	public Color targetShadowColor;    // シャドウの目標の色
	
	private Color startTextColor;    // テキストの初期色
	private Color setTextColor;    //  色決定用
	private Color startOutlineColor;    //　アウトラインの初期色
	private Color setOutlineColor;    //  色決定用
	private Color startShadowColor;    //　シャドウの初期色
	private Color setShadowColor;    //  色決定用
	/// <summary>
	/// Shared by all three fades; seconds elapsed since the first Update.
	/// </summary>
	private float timer;    // 時間取得用
	
	void Start()
	{
		// When the reference is null the start color stays default, but it is never read because
		// Update checks the same reference.
		if (text != null)
		{
			startTextColor = new Color(text.color.r, text.color.g, text.color.b, text.color.a);
			setTextColor = new Color(text.color.r, text.color.g, text.color.b, text.color.a);
		}
		
		if (outline != null)
		{
			startOutlineColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, outline.effectColor.a);
			setOutlineColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, outline.effectColor.a);
		}
		if (shadow != null)
		{
			startShadowColor = new Color(shadow.effectColor.r, shadow.effectColor.g, shadow.effectColor.b, shadow.effectColor.a);
			setShadowColor = new Color(shadow.effectColor.r, shadow.effectColor.g, shadow.effectColor.b, shadow.effectColor.a);
		}
	}
	
	void Update()
	{
		// Computed once per frame before the timer advances; e.g. playTime 1 and timer 0.3 give
		// 0.3 for every channel, and Lerp clamps anything above 1.
		float time = timer / playTime;
		
		if (text != null)
		{
			// 線形補間（初期の色，目標の色，経過時間／再生時間）
			setTextColor.r = Mathf.Lerp(startTextColor.r, targetTextColor.r, time);
			setTextColor.g = Mathf.Lerp(startTextColor.g, targetTextColor.g, time);
			setTextColor.b = Mathf.Lerp(startTextColor.b, targetTextColor.b, time);
			setTextColor.a = Mathf.Lerp(startTextColor.a, targetTextColor.a, time);
			text.color = setTextColor;
		}
		if (outline != null)
		{
			// 線形補間（初期の色，目標の色，経過時間／再生時間）
			setOutlineColor.r = Mathf.Lerp(startOutlineColor.r, targetOutlineColor.r, time);
			setOutlineColor.g = Mathf.Lerp(startOutlineColor.g, targetOutlineColor.g, time);
			setOutlineColor.b = Mathf.Lerp(startOutlineColor.b, targetOutlineColor.b, time);
			setOutlineColor.a = Mathf.Lerp(startOutlineColor.a, targetOutlineColor.a, time);
			outline.effectColor = setOutlineColor;
		}
		if (shadow != null)
		{
			// 線形補間（初期の色，目標の色，経過時間／再生時間）
			setShadowColor.r = Mathf.Lerp(startShadowColor.r, targetShadowColor.r, time);
			setShadowColor.g = Mathf.Lerp(startShadowColor.g, targetShadowColor.g, time);
			setShadowColor.b = Mathf.Lerp(startShadowColor.b, targetShadowColor.b, time);
			setShadowColor.a = Mathf.Lerp(startShadowColor.a, targetShadowColor.a, time);
			shadow.effectColor = setShadowColor;
		}

		timer += Time.deltaTime;
		
		// The final interpolated frame used a timer below playTime, so Term sets the exact
		// targets.
		if (timer >= playTime)
		{
			Term();
		}
	}
	
	public void Term()
	{
		if (text != null)
		{
            text.color = targetTextColor;
		}
		if (outline != null)
		{
			outline.effectColor = targetOutlineColor;
		}
		if (shadow != null)
		{
			shadow.effectColor = targetShadowColor;
		}
        Destroy(this);
    }
}
