/*
 * Shows a pulsing Max sprite next to a character's medal while its skill gauge is full. After a
 * 0.8 s delay the prefab is created under uiCanvas2, shrinks from a 10 by 8 stretch to normal size
 * over 0.64 s and holds for 1 s. It then pulses, fading in while the manager is in MainLoop and
 * fading out otherwise. When the gauge falls below maximum or the character dies, Update forces
 * the fade-out, after which the sprite and this component are destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaxSprite : MonoBehaviour 
{	

	public SpineChara spineChara;

	private GameObject objMaxSprite;
	private Image image;
	private float timer;
	private float alpha;
	private Color color;//画像のカラー
	private Vector3 objScale;//画像の倍率
	private float scaleTimer = 0.0f;

	public enum MaxSpriteState
	{
		StartDelay,
		StartExec,
		LoopExec,
		FadeOutExec,
		TermExec,
	
		MaxLength,

	};
	public delegate void taskFunction();
	public struct funcArray
	{
		public taskFunction funcTable;
	};
	private funcArray[] taskTable;
	private MaxSpriteState maxSpriteState;

	// Use this for initialization
	void Start ()
	{
		alpha = 1.0f;
		
		taskTable = new funcArray[(int)MaxSpriteState.MaxLength];
		taskTable[(int)MaxSpriteState.StartDelay].funcTable = StartDelay;
		taskTable[(int)MaxSpriteState.StartExec].funcTable = StartExec;
		taskTable[(int)MaxSpriteState.LoopExec].funcTable = LoopExec;
		taskTable[(int)MaxSpriteState.FadeOutExec].funcTable = FadeOutExec;
		taskTable[(int)MaxSpriteState.TermExec].funcTable = TermExec;
	}

	// Update is called once per frame
	void Update () 
	{
		// This check runs every frame before dispatch and overrides any state except TermExec. If it
		// fires during StartDelay, image is still null, so FadeOutExec goes straight to TermExec.
		if ((spineChara.currentSkillGauge < spineChara.maxSkillGauge || spineChara.isDead) && maxSpriteState != MaxSpriteState.TermExec)
        {
            if (objMaxSprite != null)
            {
                iTween.Stop(objMaxSprite);
            }

			maxSpriteState = MaxSpriteState.FadeOutExec;
		}


		taskTable[(int)maxSpriteState].funcTable();
	}

	private void StartDelay()
	{
		timer += Time.deltaTime;
		if (timer > 0.8f)
		{
			objMaxSprite = Instantiate(Resources.Load("prefab/BattleUI/Max")) as GameObject;
            objMaxSprite.transform.SetParent(spineChara.manager.uiCanvas2.transform, true);
			// Offset from the medal slot: a medal at (-235, -340) puts the sprite at (-205, -460).
			objMaxSprite.transform.localPosition = new Vector3(spineChara.medalScreenPos.x +30.0f, spineChara.medalScreenPos.y-120.0f, 0);
			objMaxSprite.transform.localScale = new Vector3(10.0f, 8.0f, 1.0f);

			iTween.ScaleTo(objMaxSprite, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "time", 0.64f));

			image = objMaxSprite.GetComponent<Image>();
			color = image.color;
			timer = 0.0f;
			maxSpriteState = MaxSpriteState.StartExec;
		}
	}

	private void StartExec()
	{
		timer += Time.deltaTime;
		if (timer > 1.0f)
		{
			timer = 0;
			maxSpriteState = MaxSpriteState.LoopExec;
		}
	}

	private void LoopExec()
	{
		bool isFadeOut = false;

		if (spineChara.manager.mainState == Manager.MainState.MainLoop)
		{
			isFadeOut = false;
		}
		else
		{
			isFadeOut = true;
		}

		if (isFadeOut == false)
		{
			// At 2 per second, a full fade in or out takes half a second.
			alpha += Time.deltaTime*2.0f;
			if (alpha > 1.0f)
			{
				alpha = 1.0f;
			}
		}
		else
		{
			alpha -= Time.deltaTime*2.0f;
			if (alpha < 0.0f)
			{
				alpha = 0.0f;
			}
		}

		color.a = alpha;
		image.color = color;

		// The phase advances 180 per second and wraps at 180, so sin over 0 to pi completes one
		// pulse per second.
		scaleTimer += Time.deltaTime * 180.0f;
		if (scaleTimer > 180.0f)
		{
			scaleTimer -= 180.0f;
		}

        float scale;

        //ふわふわ拡縮
		scale = 1.0f + Mathf.Sin(scaleTimer / 180.0f * 3.141592f) / 5.0f;
		objMaxSprite.transform.localScale = new Vector3(scale, scale, scale); 
	}

	private void FadeOutExec()
	{
		// From full opacity this fade lasts about 0.78 s at 1.28 per second.
		alpha -= Time.deltaTime*1.28f;
		if (alpha < 0.0f)
		{
			alpha = 0.0f;
			maxSpriteState = MaxSpriteState.TermExec;
		}
		color.a = alpha;

		if (image == null)
		{
			maxSpriteState = MaxSpriteState.TermExec;
			return;
		}

		image.color = color;

		scaleTimer += Time.deltaTime * 180.0f;
		if (scaleTimer > 180.0f)
		{
			scaleTimer -= 180.0f;
		}
		// Dividing by 8 gives a gentler pulse that peaks at 1.125.
		float scale = 1.0f + Mathf.Sin(scaleTimer / 180.0f * 3.141592f) / 8.0f;

		objScale.x = scale;
		objScale.y = scale; 
		objScale.z = scale;
		objMaxSprite.transform.localScale = objScale;
	}

	// 削除の処理
	private void TermExec()
	{
		Term();
    }

	/// <summary>
	/// Removes both the created sprite and this component.
	/// </summary>
	public void Term()
	{
		Destroy(objMaxSprite);
		Destroy(this);
	}
}
