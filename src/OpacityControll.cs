using UnityEngine;

public class OpacityControll : MonoBehaviour {

	public SPFX.SPFXInstance spfx;
	public float playTime;
	public float endAlpha;
	float startAlpha;
	float timer;
	// Use this for initialization
	void Start () {
		// The start opacity is read once in Start, so changes made after that are ignored.
		startAlpha = this.spfx.Opacity;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		// The final frame sets endAlpha exactly, since the lerp may stop short of t = 1.
		if(timer > playTime)
		{
			Term();
			return;
		}
		//線形補完で、直線的な演出
		spfx.Opacity = Mathf.Lerp(startAlpha,endAlpha, timer/playTime);
	}
	//追加された演出を消しておく。
	private void Term()
	{
		spfx.Opacity = endAlpha;
		Destroy(this);
	}
}
