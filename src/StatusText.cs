/*
 * Shows a bobbing status-effect icon for a character. Start picks the sprite for statusTextType
 * from the manager's resident sprites and records the icon's world position. Update then fades the
 * icon in or out according to isHide, bobs it around that position, and grows or shrinks it with
 * the manager's main state. When the character is dead, the component and its whole GameObject are
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステータス異常テキスト表示.
/// </summary>
public class StatusText : MonoBehaviour {

    /// <summary>
    /// The first thirteen members line up in order with the status array, so (int)type indexes its
    /// label; FormationStateMax equals their count.
    /// </summary>
    public enum StatusTextType
    {
		AttackUp = 0,
		AttackDown,
		DefenseUp,
		DefenseDown,
		AgilityUp,
		AgilityDown,
		IntelligenceUp,
		IntelligenceDown,
		Sleep,
		Paralysis,
		Petrify,
		Confusion,
		Poison,

		FormationStateMax,
    }

	public static string[] status = {
		"攻撃力アップ",
		"攻撃力ダウン",
		"防御力アップ",
		"防御力ダウン",
		"素早さアップ",
		"素早さダウン",
		"魔力アップ",
		"魔力ダウン",
		"眠り",
		"マヒ",
		"石化",
		"混乱",
		"毒",
	};
	
	/// <summary>
	/// バトルキャラクター.
	/// </summary>
	public SpineChara spineChara;

	/// <summary>
	/// ステータスタイプ.
	/// </summary>
	public StatusTextType statusTextType;

    /// <summary>
    /// テキスト画像.
    /// </summary>
    public Image image;

	/// <summary>
	/// 非表示オン.
	/// </summary>
	public bool isHide;

    /// <summary>
    /// 透過度.
    /// </summary>
	public float alpha;

    /// <summary>
    /// 上下動.
    /// </summary>
    public float upDown;

    /// <summary>
    /// 基本座標.
    /// </summary>
    private Vector3 basePos;

    /// <summary>
    /// カラー.
    /// </summary>
    private Color color = new Color(1, 1, 1, 1);

    /// <summary>
    /// 基本スケール.
    /// </summary>
    private float baseScale = 1;

	/// <summary>
	/// 開始処理.
	/// </summary>
	void Start () {

        // FormationStateMax, or any value outside these cases, leaves image.sprite as it was.
        switch (this.statusTextType) {
            case StatusTextType.AttackUp:
				this.image.sprite = this.spineChara.manager.resident.stATKup;
                break;
            case StatusTextType.AttackDown:
				this.image.sprite = this.spineChara.manager.resident.stATKdown;
                break;
            case StatusTextType.DefenseUp:
				this.image.sprite = this.spineChara.manager.resident.stDEFup;
                break;
            case StatusTextType.DefenseDown:
				this.image.sprite = this.spineChara.manager.resident.stDEFdown;
                break;
            case StatusTextType.AgilityUp:
				this.image.sprite = this.spineChara.manager.resident.stAGIup;
                break;
            case StatusTextType.AgilityDown:
				this.image.sprite = this.spineChara.manager.resident.stAGIdown;
                break;
            case StatusTextType.IntelligenceUp:
				this.image.sprite = this.spineChara.manager.resident.stINTup;
                break;
            case StatusTextType.IntelligenceDown:
				this.image.sprite = this.spineChara.manager.resident.stINTdown;
                break;
            case StatusTextType.Sleep:
				this.image.sprite = this.spineChara.manager.resident.stSleep;
                break;
            case StatusTextType.Paralysis:
				this.image.sprite = this.spineChara.manager.resident.stParalysis;
                break;
            case StatusTextType.Petrify:
				this.image.sprite = this.spineChara.manager.resident.stPetrify;
                break;
            case StatusTextType.Confusion:
				this.image.sprite = this.spineChara.manager.resident.stConfuse;
                break;
            case StatusTextType.Poison:
				this.image.sprite = this.spineChara.manager.resident.stPoison;
                break;
        }

		// isHide forces alpha to zero, so a hidden icon starts fully transparent instead of at its
		// set alpha.
		if (this.isHide) {

			this.alpha = 0.0f;
			this.color.a = 0.0f;
		}

        this.color.a = this.alpha;
        this.image.color = this.color;

        // basePos is captured once in world space. Update rewrites the position from it every
        // frame, so any other movement of this transform is overridden.
        this.basePos = this.image.gameObject.transform.position;
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update () {

        if (this.spineChara.isDead) {

            // Term only removes this component, so the GameObject is destroyed here as well;
            // callers of Term alone leave the icon object in place.
            this.Term();
            Destroy(this.gameObject);
            return;
        }

		if (this.isHide) {

			// Alpha moves 1 per second toward 0 when hidden or toward 1 when shown, clamped, so a
			// full fade takes one second.
			this.alpha -= Time.deltaTime;
			
        	if (this.alpha < 0.0f) {
		
            	this.alpha = 0.0f;
        	}
		}
		else {
			
			this.alpha += Time.deltaTime;
			
			if (this.alpha > 1.0f) {
				
				this.alpha = 1.0f;
			}
		}

        this.color.a = this.alpha;
        this.image.color = this.color;

        // The bob is sin(upDown) × 2.5 world units, with upDown growing 3 per second, giving a
        // cycle of about 2.09 s (2π / 3).
        this.upDown += Time.deltaTime * 3;

        Vector3 pos = this.basePos;
        pos.y += Mathf.Sin(this.upDown) * 2.5f;
        this.image.gameObject.transform.position = pos;

        this.execScale();
	}
    
	/// <summary>
	/// 終了.
	/// </summary>
    public void Term() {

        Destroy(this);
    }

    /// <summary>
    /// スケール処理.
    /// </summary>
    private void execScale() {

        // Scale rises toward 1 while mainState is MainLoop and falls toward 0 otherwise, at 3.2
        // per second, so a full change takes about 0.31 s. baseScale starts at 1, so the icon
        // first appears at full size.
        if (this.spineChara.manager.mainState == Manager.MainState.MainLoop) {

			this.baseScale += Time.deltaTime * 3.2f;

			if (baseScale > 1.0f) {

				this.baseScale = 1.0f;
			}

			this.image.gameObject.transform.SetScale(this.baseScale, this.baseScale, 1);
        }
        else {

			this.baseScale -= Time.deltaTime * 3.2f;
			if (baseScale < 0.0f) {
				
				this.baseScale = 0.0f;
			}

			this.image.gameObject.transform.SetScale(this.baseScale, this.baseScale, 1);
        }
    }
}
