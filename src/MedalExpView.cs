using UnityEngine;

/// <summary>An experience gauge: how far the current exp is from this level's exp to the next.</summary>
public class MedalExpView : MonoBehaviour
{
	public UISprite gaugeSprite;

	/// <summary>Fill rate of the gauge, 0 to 1.</summary>
	public float rate = 0f;

	public void SetExp(int currentExp, int baseExp, int nextExp)
	{
		rate = nextExp > baseExp ? Mathf.Clamp01((float)(currentExp - baseExp) / (nextExp - baseExp)) : 1f;
		gaugeSprite.fillAmount = rate;
	}
}
