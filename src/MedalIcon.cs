/*
 * Runs one player medal's battle icon. It loads the medal picture, fills in the rank, attribute,
 * range and skill-name parts, and each frame drives two state machines through delegate tables. A
 * tap (OnClick) or ForceBoot empties the gauge, plays the shared tap effect and sets a
 * reservation. The first machine then waits for the battle to go idle, lets 0.5 seconds pass and
 * attaches a Skill component to the character. The second machine pulses the skill name while the
 * gauge is full and resets it once the gauge drops.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.IO;

public class MedalIcon : MonoBehaviour
{

	public Manager manager;
	public SpineChara spineChara;
	delegate void medalIconFunction();
	delegate void skillTextFunction();
	/// <summary>
	/// Set by OnClick or ForceBoot and cleared by ReservationWait once the battle is idle, so it
	/// carries a tap over to the state machine.
	/// </summary>
	private bool reservation;
	private GameObject objMedalTap;
	private ResourceEffect resourceEffect;
	private float timer;
	private BaseResidentEffect medalTapEffect;

	//スキルゲージが溜まったときにスキルテキストを描画
	private Text textSkill;
	/// <summary>
	/// TriggerWait writes this to the outline every frame and changes only its red channel;
	/// ClearAnimation puts it back to opaque black.
	/// </summary>
	private Color textColor = new Color(0f,0f,0f,1f);
	private Outline outlineSkill;
	private Shadow shadowSkill;
	private float colorTimer1;
	private float colorTimer2;

	public Image imageMedal;
	Image imageRank;
	Image imageAttr;
	Image imageRange;
	Image imageSkillTextBG;
	Image imageAttrLight;
	/// <summary>
	/// Starts fully transparent; SetAttrColorStart raises the alpha and Update lowers it again.
	/// </summary>
	Color colorAttrLight = new Color(1f,1f,1f,0f);

	/// <summary>
	/// Values double as indexes into taskTable and MaxLength sizes it, so a new state must go
	/// before MaxLength and get a handler in Start; the default ReservationWait is the start state.
	/// </summary>
	enum MedalIconState
	{
		ReservationWait,
		FirstWait,
		MedalTapEffectWait,
		SkillStart,
		MaxLength,
	}
	struct funcArray
	{
		public medalIconFunction funcTable;
	}

	enum SkillTextState
	{
		ChargeWait,
		TriggerWait,
		ClearAnimation,
		MaxLength,
	}
	struct funcArraySkillText
	{
		public skillTextFunction funcTable;
	}

	funcArray[] taskTable;
	MedalIconState medalIconState;
	funcArraySkillText[] taskTableSkillText;
	SkillTextState skillTextState;

	/// <summary>
	/// Loads the texture named by the medal's master data. When the callback gets a Texture2D, it
	/// wraps it in a sprite pivoted at its lower-left corner and puts it on this object's Image at
	/// alpha 0 until FadeIn.
	/// </summary>
	IEnumerator AssetCorutine()
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(
			string.Format("{0}.png", spineChara.userMedalData.masterMedal.medalIconFileName),
			typeof(Texture2D), true, (asset_name, asset) => {
				var texture = asset as Texture2D;
				if (texture != null)
				{
					Sprite sprite = Sprite.Create(texture,
						new Rect( 0, 0, texture.width, texture.height ),
						Vector2.zero);
					imageMedal = GetComponent<Image>();
					imageMedal.sprite = sprite;
					//FadeInする前に描画されるので、1us描画される謎の白い画面を防ぐ
					imageMedal.color = new Color(1f,1f,1f,0f);
				}
			}
		);
	}


	// Use this for initialization
	void Start()
	{
		// Update calls taskTable[(int)medalIconState] every frame, so every state below MaxLength
		// needs an entry here.
		taskTable = new funcArray[(int)MedalIconState.MaxLength];
		taskTable[(int)MedalIconState.ReservationWait].funcTable = ReservationWait;
		taskTable[(int)MedalIconState.FirstWait].funcTable = FirstWait;
		taskTable[(int)MedalIconState.MedalTapEffectWait].funcTable = MedalTapEffectWait;
		taskTable[(int)MedalIconState.SkillStart].funcTable = SkillStart;

		taskTableSkillText = new funcArraySkillText[(int)SkillTextState.MaxLength];
		taskTableSkillText[(int)SkillTextState.ChargeWait].funcTable = ChargeWait;
		taskTableSkillText[(int)SkillTextState.TriggerWait].funcTable = TriggerWait;
		taskTableSkillText[(int)SkillTextState.ClearAnimation].funcTable = ClearAnimation;

		reservation = false;

		StartCoroutine (AssetCorutine ());

	}

	/// <summary>
	/// Finds the child parts by name and fills them from the resident sprite arrays. rank and the
	/// attribute and range enum values are 1-based here: rank 1 uses rankFrame[0] and rank 3 uses
	/// rankFrame[2]. The Fade methods use the images found here, so this must run before them.
	/// </summary>
	public void setMedalRand(int rank)
	{
		imageRank = this.transform.FindChild("ImageRank").GetComponent<Image>();
		//スタートRank分減らす
		imageRank.sprite = manager.resident.rankFrame[rank - 1];
		imageRank.SetNativeSize();
		//FadeInする前に描画されるので、1us描画される謎の白い画面を防ぐ
		imageRank.color = new Color(1f,1f,1f,0f);

		imageAttr = this.transform.FindChild("ImageAttr").GetComponent<Image>();
		imageAttr.sprite = manager.resident.iconPropertyAttrLarge[(int)spineChara.GetAttribute() - 1];
		//FadeInする前に描画されるので、1us描画される謎の白い画面を防ぐ
		imageAttr.color = new Color(1f,1f,1f,0f);

		imageRange = this.transform.FindChild("ImageRange").GetComponent<Image>();
		imageRange.sprite = manager.resident.iconRenge[(int)spineChara.GetRange() - 1];
		//FadeInする前に描画されるので、1us描画される謎の白い画面を防ぐ
		imageRange.color = new Color(1f,1f,1f,0f);

		imageSkillTextBG = this.transform.FindChild("SkillTextBG").GetComponent<Image>();
		//FadeInする前に描画されるので、1us描画される謎の白い画面を防ぐ
		imageSkillTextBG.color = new Color(1f,1f,1f,0f);

		GameObject objSkillText = this.transform.FindChild("SkillText").gameObject;
		textSkill = objSkillText.GetComponent<Text>();
		outlineSkill = objSkillText.GetComponent<Outline>();
		shadowSkill = objSkillText.GetComponent<Shadow>();
		// A currentSkillId of 0 means there is no skill, so the name text is disabled; OnClick
		// refuses taps in the same case.
		if(spineChara.userMedalData.currentSkillId != 0)
		{
			textSkill.text = manager.appData.masterSkills[spineChara.userMedalData.currentSkillId].name;

			//FadeInする前に描画されるので、1us描画される謎の白い画面を防ぐ
			textSkill.color = new Color(1f,1f,1f,0f);
			outlineSkill.effectColor = new Color(1f,1f,1f,0f);
			shadowSkill.effectColor = new Color(1f,1f,1f,0f);
		}
		else
		{
			textSkill.enabled = false;
		}

		// A second copy of the attribute icon drawn with an additive particle shader, so raising
		// its alpha brightens the icon as a glow.
		imageAttrLight = this.transform.FindChild("ImageAttrLight").GetComponent<Image>();
		imageAttrLight.sprite = manager.resident.iconPropertyAttrLarge[(int)spineChara.GetAttribute() - 1];
		imageAttrLight.color = colorAttrLight;
		imageAttrLight.material = new Material(Shader.Find("Particles/Additive"));
	}


	// Update is called once per frame
	void Update()
	{
		// Each machine calls only the handler for its current state; a handler moves on by
		// assigning the state field, and the new state runs from the next frame.
		taskTable[(int)medalIconState].funcTable();
		taskTableSkillText[(int)skillTextState].funcTable();

		if(imageAttrLight != null)
		{
			// Alpha drops by 3 per second: after SetAttrColorStart sets it to 1, the glow is gone
			// in about 0.33 seconds, and the clamp keeps it at 0 after that.
			colorAttrLight.a -= Time.deltaTime * 3f;
			if(colorAttrLight.a < 0f)
			{
				colorAttrLight.a = 0f;
			}
			imageAttrLight.color = colorAttrLight;
		}
	}


	/// <summary>
	/// Idle state. While a reservation is pending it keeps waiting as long as someone acts, an
	/// attack plays or a skill plays. Once all three are clear it drops the reservation and starts
	/// the delay.
	/// </summary>
	void ReservationWait()
	{
		if(reservation)
		{
			if(manager.someoneAction)
			{
				return;
			}
			if(manager.isAttackPlay())
			{
				return;
			}
			if(manager.isSkillPlay())
			{
				return;
			}
			reservation = false;
			medalIconState = MedalIconState.FirstWait;
		}
	}

	void FirstWait()
	{
		timer += Time.deltaTime;
		if(timer < 0.5f)
		{
			return;
		}
		timer = 0f;
		medalIconState = MedalIconState.MedalTapEffectWait;
	}

	void MedalTapEffectWait()
	{
		if(medalTapEffect != null)
		{
			return;
		}
		medalIconState = MedalIconState.SkillStart;
	}

	/// <summary>
	/// Clears the battle-wide reservation first so other medals can be tapped again. If the battle
	/// has left MainLoop, or no enemy is alive (an empty enemySpine array counts as that), the
	/// gauge is refilled to max and nothing fires, so the tap is not lost. Otherwise all units are
	/// deactivated and someoneAction is set, which holds every other icon in ReservationWait.
	/// </summary>
	void SkillStart()
	{
		manager.skillReservation = false;

		if(manager.mainState != Manager.MainState.MainLoop)
		{
			spineChara.currentSkillGauge = spineChara.maxSkillGauge;
			medalIconState = MedalIconState.ReservationWait;
			return;
		}

		//ダウン中のため、発動できない
		bool deadFlg = true;
		for(int i = 0; i < manager.enemySpine.Length; i++)
		{
			if(manager.enemySpine[i].isDead == false)
			{
				deadFlg = false;
			}
		}

		if(deadFlg)
		{
			spineChara.currentSkillGauge = spineChara.maxSkillGauge;
			medalIconState = MedalIconState.ReservationWait;
			return;
		}

		manager.setAllUnitActive(false);
		manager.someoneAction = true;
		spineChara.isSkill = true;
		// The skillType from the master skill table indexes this array: 1 gives the class name
		// SkillAttack, 2 gives SkillHeal and 3 gives SkillBuff. Type.GetType resolves that name at
		// run time, so the class must exist under that exact name and derive from SkillBase.
		string[] skillTypeString = new string[]{"",
			"Attack",
			"Heal",
			"Buff"
		};
		//"SkillAttack" or "SkillHeal" or "SkillBuff" スキルの挙動
		string temp = string.Format("Skill{0}",
			skillTypeString[VariableManager.appData.masterSkills[spineChara.userMedalData.currentSkillId].skillType]);
		SkillBase skill = (SkillBase)(spineChara).gameObject.AddComponent(System.Type.GetType(temp));
		skill.manager = manager;
		skill.spineChara = spineChara;

		medalIconState = MedalIconState.ReservationWait;

	}

	/// <summary>
	/// Tap handler. Each guard returns silently: a reservation is pending, the battle is not in
	/// MainLoop, this character is down or has a status effect, the gauge is below max, a skill is
	/// playing, or there is no skill. On success, zeroing the gauge also makes TriggerWait clear
	/// the name pulse.
	/// </summary>
	public void OnClick()
	{
		if(manager.skillReservation)
		{
			return;
		}
		if(manager.mainState != Manager.MainState.MainLoop)
		{
			return;
		}
		if(spineChara.isDead)
		{
			return;
		}
		if(spineChara.isParalysis)
		{
			return;
		}
		if(spineChara.isPetrify)
		{
			return;
		}
		if(spineChara.isConfusion)
		{
			return;
		}
		if(spineChara.isSleep)
		{
			return;
		}
		if(spineChara.currentSkillGauge < spineChara.maxSkillGauge)
		{
			return;
		}
		if(manager.isSkillPlay())
		{
			return;
		}
		if(manager.skillReservation)
		{
			return;
		}
		if(spineChara.userMedalData.currentSkillId == 0)
		{
			return;
		}

		spineChara.currentSkillGauge = 0f;
		spineChara.wait = 0f;
		TapEffect();
		reservation = true;
		manager.skillReservation = true;

		for(int i = 0; i < manager.playerSpine.Length; i++)
		{
			//発動時の白抜け表現
			if(manager.playerSpine[i].isDead == false)
			{
				manager.playerSpine[i].medalIcon.FadeFall(0.24f);
			}
		}

		//ゴールドスモッグを一斉OFF
		for(int i = 0; i < manager.playerSpine.Length; i++)
		{
			// Runs for every player, dead ones too, so each player object needs a SkillGauge
			// component.
			SkillGauge skillGauge = manager.playerSpine[i].gameObject.GetComponent<SkillGauge>();
			skillGauge.DisableAccumulateEffect( 0.18f );
		}
	}

	//スキルゲージ溜まらなくても、タップしたら無条件でメダルの力が使える
	public void ForceBoot()
	{
		// Unlike OnClick, this skips every guard and leaves wait and the other icons untouched.
		spineChara.currentSkillGauge = 0f;
		TapEffect();
		reservation = true;
		manager.skillReservation = true;
	}

	//------------------------------------------------------

	void TapEffect()
	{
		// The slot number is the string StringExtensions.Right returns for the character object's
		// name and 1, and int.Parse throws if that is not a number. x = -4.3 + objNo*4.3, so slots
		// 0, 1 and 2 give -4.3, 0 and 4.3.
		int objNo = int.Parse(StringExtensions.Right(this.spineChara.gameObject.name,1));
		Vector3 vec = new Vector3();
		vec.x = -4.3f+objNo*4.3f;
		vec.y = 0f;
		vec.z = -6.5f;
		manager.medalTapEffect.Play(vec);
	}

	//プレハブのロードを共通化したので、もういらなくなった
	void TapEffect(int objNo)
	{
		Vector3 vec = new Vector3();
		vec.x = -4.3f+objNo*4.3f;
		vec.y = 0f;
		vec.z = -6.5f;

		resourceEffect = manager.gameObject.AddComponent<ResourceEffect>();
		resourceEffect.prefabName = "SPFX/SPFXlc_medaltap";
		resourceEffect.position = vec;
		resourceEffect.gui = false;
		resourceEffect.Play();
	}

	/// <summary>
	/// Asset-bundle variant. It instantiates the tap prefab at the same slot position, draws it
	/// before the GUI, and when it stops destroys the instance held in objMedalTap and plays a
	/// sound effect.
	/// </summary>
	IEnumerator TapEffectCoroutine(int objNo)
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(
			string.Format("SPFXlc_medaltap.prefab"),
			typeof(GameObject), true, (asset_name, asset) => {
				Vector3 vec = new Vector3();
				vec.x = -4.3f+objNo*4.3f;
				vec.y = 0f;
				vec.z = -6.5f;
				objMedalTap = (GameObject)GameObject.Instantiate(asset as GameObject,vec,Quaternion.identity);

				SPFX.SPFXInstance spfxInstance = objMedalTap.GetComponent<SPFX.SPFXInstance>();
				spfxInstance.DrawLayer = SPFX.eDrawLayer.BEFORE_GUI;
				spfxInstance.StoppedEvent = (spfxObj) => {
					GameObject.Destroy(objMedalTap);
					SoundManager.GetInstance().PlaySE("012_se_bttl_skilactuate");
				};
			}
		);
	}

	/// <summary>
	/// Coroutine form of the delay and SkillStart steps. It waits frame by frame while
	/// medalTapEffect is set, then applies the same MainLoop and all-enemies-down refunds before
	/// attaching the skill.
	/// </summary>
	IEnumerator SkillBegin()
	{
		timer += Time.deltaTime;
		if(timer < 0.5f)
		{
			yield return null;
		}
		timer = 0f;


		while(medalTapEffect != null)
		{
			yield return null;
		}

		manager.skillReservation = false;

		if(manager.mainState != Manager.MainState.MainLoop)
		{
			spineChara.currentSkillGauge = spineChara.maxSkillGauge;
			yield break;
		}
		//ダウン中のため、発動できない
		bool deadFlg = true;
		for(int i = 0; i < manager.enemySpine.Length; i++)
		{
			if(manager.enemySpine[i].isDead == false)
			{
				deadFlg = false;
			}
		}

		if(deadFlg)
		{
			spineChara.currentSkillGauge = spineChara.maxSkillGauge;
			yield break;
		}

		manager.setAllUnitActive(false);
		manager.someoneAction = true;
		spineChara.isSkill = true;
		string[] skillTypeString = new string[]{"",
			"Attack",
			"Heal",
			"Buff"
		};
		//"SkillAttack" or "SkillHeal" or "SkillBuff" スキルの挙動
		string temp = string.Format("Skill{0}",
			skillTypeString[VariableManager.appData.masterSkills[spineChara.userMedalData.currentSkillId].skillType]);
		SkillBase skill = (SkillBase)(spineChara).gameObject.AddComponent(System.Type.GetType(temp));
		skill.manager = manager;
		skill.spineChara = spineChara;

	}

	void ChargeWait()
	{
		if(spineChara.currentSkillGauge >= spineChara.maxSkillGauge)
		{
			skillTextState = SkillTextState.TriggerWait;
		}
	}

	void TriggerWait()
	{
		// colorTimer1 grows by 180 per second and wraps at 180, so the sine argument sweeps 0 to π
		// once a second and the scale goes 1 → 1.2 → 1; at 90 the scale is 1 + 1/5 = 1.2.
		colorTimer1 += Time.deltaTime*180;
		if(colorTimer1 > 180)
		{
			colorTimer1 -= 180;
		}
		float sin = 1f+Mathf.Sin(colorTimer1/180f * 3.141592f)/5f;
		outlineSkill.gameObject.transform.localScale = new Vector3(sin,sin,sin);

		// colorTimer2 grows by 4 radians per second, and (cos + 2)/10 keeps red between 0.1 and
		// 0.3, one cycle every 1.57 seconds or so.
		colorTimer2 += Time.deltaTime*4;
		textColor.r = (Mathf.Cos(colorTimer2)+2f)/10f;
		outlineSkill.effectColor = textColor;

		if(spineChara.currentSkillGauge < spineChara.maxSkillGauge)
		{
			skillTextState = SkillTextState.ClearAnimation;
		}
	}

	/// <summary>
	/// Lasts one frame: restores the timers, the opaque black outline and shadow, and unit scale,
	/// then returns to ChargeWait.
	/// </summary>
	void ClearAnimation()
	{
		colorTimer1 = 0f;
		colorTimer2 = 0f;
		textColor.r = 0f;
		textColor.g = 0f;
		textColor.b = 0f;
		textColor.a = 1f;
		shadowSkill.effectColor   = new Color(0f,0f,0f,1f);
		outlineSkill.effectColor = new Color(0f,0f,0f,1f);
		outlineSkill.gameObject.transform.localScale = new Vector3(1f,1f,1f);
		skillTextState = SkillTextState.ChargeWait;
	}




//----------------------------------------------------------
	//MedalTapしたとき用の消える演出
	public void FadeFall(float playTime)
	{
		// Each image gets its own new ColorControll with an opaque 0.3 grey target and the given
		// playTime. The text, outline and shadow share one ColorControllText. Every call adds
		// fresh components.
		ColorControll cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageMedal;
		cc.targetColor = new Color(0.3f,0.3f,0.3f,1f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageRank;
		cc.targetColor = new Color(0.3f,0.3f,0.3f,1f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageAttr;
		cc.targetColor = new Color(0.3f,0.3f,0.3f,1f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageRange;
		cc.targetColor = new Color(0.3f,0.3f,0.3f,1f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageSkillTextBG;
		cc.targetColor = new Color(0.3f,0.3f,0.3f,1f);
		cc.playTime = playTime;


		Color textColor = new Color(0.3f,0.3f,0.3f,1f);
		Color outlineColor = new Color(0.3f,0.3f,0.3f,1f);
		Color shadowColor = new Color(0.3f,0.3f,0.3f,1f);
		ColorControllText ccText = this.gameObject.AddComponent<ColorControllText>();
		ccText.text = textSkill;
		ccText.outline = outlineSkill;
		ccText.shadow = shadowSkill;
		ccText.targetTextColor = textColor;
		ccText.targetOutlineColor = outlineColor;
		ccText.targetShadowColor = shadowColor;
		ccText.playTime = playTime;
	}

	//各パーツがフェードアウトしていく
	public void FadeOut(float playTime)
	{
		ColorControll cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageMedal;
		cc.targetColor = new Color(1f,1f,1f,0f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageRank;
		cc.targetColor = new Color(1f,1f,1f,0f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageAttr;
		cc.targetColor = new Color(1f,1f,1f,0f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageRange;
		cc.targetColor = new Color(1f,1f,1f,0f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageSkillTextBG;
		cc.targetColor = new Color(1f,1f,1f,0f);
		cc.playTime = playTime;

		Color textColor = new Color(1f,1f,1f,0f);
		Color outlineColor = new Color(0f,0f,0f,0f);
		Color shadowColor = new Color(0f,0f,0f,0f);
		ColorControllText ccText = this.gameObject.AddComponent<ColorControllText>();
		ccText.text = textSkill;
		ccText.outline = outlineSkill;
		ccText.shadow = shadowSkill;
		ccText.targetTextColor = textColor;
		ccText.targetOutlineColor = outlineColor;
		ccText.targetShadowColor = shadowColor;
		ccText.playTime = playTime;
	}

	public void FadeIn(float playTime)
	{
		// Resets this object's scale, then targets opaque white, with outline and shadow back to
		// opaque black.
		this.gameObject.transform.localScale = new Vector3(1f,1f,1f);

		ColorControll cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageMedal;
		cc.targetColor = new Color(1f,1f,1f,1f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageRank;
		cc.targetColor = new Color(1f,1f,1f,1f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageAttr;
		cc.targetColor = new Color(1f,1f,1f,1f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageRange;
		cc.targetColor = new Color(1f,1f,1f,1f);
		cc.playTime = playTime;

		cc = this.gameObject.AddComponent<ColorControll>();
		cc.image = imageSkillTextBG;
		cc.targetColor = new Color(1f,1f,1f,1f);
		cc.playTime = playTime;

		Color textColor = new Color(1f,1f,1f,1f);
		Color outlineColor = new Color(0f,0f,0f,1f);
		Color shadowColor = new Color(0f,0f,0f,1f);

		ColorControllText ccText = this.gameObject.AddComponent<ColorControllText>();
		ccText.text = textSkill;
		ccText.outline = outlineSkill;
		ccText.shadow = shadowSkill;
		ccText.targetTextColor = textColor;
		ccText.targetOutlineColor = outlineColor;
		ccText.targetShadowColor = shadowColor;
		ccText.playTime = playTime;
	}
	public void SetAttrColorStart()
	{
		// Restarts the glow that Update fades out.
		colorAttrLight.a = 1f;
	}
}
