/*
 * Shows a player's skill cooldown gauge on the UI canvas and reacts when it fills. Start sets the
 * character's gauge range, places the gauge prefab under the manager's canvas, caches its images
 * and builds a state table. Each Update runs the current state for non-enemy characters only, then
 * resizes the bar to the current-to-max ratio, drives the periodic flash at full, and decays the
 * bar's tint. The states cycle through Accumulate, EffectCreate, EffectLoop and EffectDelete:
 * reaching the maximum spawns a looping charge effect and attaches a MaxSprite, and dropping below
 * it destroys the effect and returns to accumulating.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillGauge : MonoBehaviour
{
	public Manager manager;
	public Vector3 vecPosition;
	public SpineChara spineChara;
	
	private GameObject objSkillGauge;
	private RectTransform rectTransForm;
	/// <summary>
	/// Width of the Gauge child as authored in the prefab; the bar is scaled from this value.
	/// </summary>
	private float maxGaugeWidth;
	private float par;
	private float gaugeWidth;
	private Image imageBackGround;
	private Image imageGauge;
	private Image imageFrame;
	/// <summary>
	/// Grey level of the bar's tint; StartFlash raises it to 1 and UpdateGaugeColor decays it to a
	/// floor of 0.6.
	/// </summary>
	private float gaugeColorValue;
	private Color gaugeColor;
	private float maxGaugeTimer;
	private GameObject objMagicball;
	private SPFX.SPFXInstance spfxObjMagicball;
	
	private funcArray[] taskTable;
	public delegate void taskFunction();
	public struct funcArray {
		public taskFunction funcTable;
	}
	
	public enum SkillGaugeState {
		Accumulate = 0,
		EffectCreate,
		EffectLoop,
		EffectDelete,
		MaxLength,
	}
	
	private SkillGaugeState skillGaugeState;
	
	void Start()
	{
		gaugeColorValue = 0.5f;
		gaugeColor = new Color(gaugeColorValue, gaugeColorValue, gaugeColorValue, 1.0f);
		
		spineChara.currentSkillGauge = 0;
		// Skill id 0 gets a fixed maximum of 10000; any other id takes its maximum from the
		// skill's cooldown time in master data, truncated to int.
		if (spineChara.userMedalData.currentSkillId == 0) {
			spineChara.maxSkillGauge = 10000;
		} else {	
			spineChara.maxSkillGauge = (int)manager.appData.masterSkills[spineChara.userMedalData.currentSkillId].coolDownTime;
		}
		
		GameObject prefab = AppMain.GetInstance().ResourceLoad("prefab/BattleUI/SkillGauge");
		objSkillGauge = (GameObject)Instantiate(prefab);
		objSkillGauge.transform.SetParent(manager.uiCanvas2.transform, false);
		objSkillGauge.transform.localPosition = new Vector3(vecPosition.x, vecPosition.y, 0.0f);
		rectTransForm = objSkillGauge.transform.FindChild("Gauge").gameObject.GetComponent<RectTransform>();
		// Read before the gauge is first resized, so it captures the full prefab width.
		maxGaugeWidth = rectTransForm.sizeDelta.x;
		// The gauge stays hidden until EnableSkillGauge is called.
		objSkillGauge.SetActive(false);
		imageBackGround = objSkillGauge.transform.FindChild("BackGround").GetComponent<Image>();
		imageGauge      = objSkillGauge.transform.FindChild("Gauge").GetComponent<Image>();
		imageFrame      = objSkillGauge.transform.FindChild("Frame").GetComponent<Image>();
		imageGauge.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		taskTable = new funcArray[(int)SkillGaugeState.MaxLength];
		taskTable[(int)SkillGaugeState.Accumulate   ].funcTable   = Accumulate;
		taskTable[(int)SkillGaugeState.EffectCreate ].funcTable   = EffectCreate;
		taskTable[(int)SkillGaugeState.EffectLoop   ].funcTable   = EffectLoop;
		taskTable[(int)SkillGaugeState.EffectDelete ].funcTable   = EffectDelete;
		
		skillGaugeState = SkillGaugeState.Accumulate;
	}

	void Update()
	{
		// Enemies skip the state machine but still get the bar resize and colour updates below.
		if (!spineChara.isEnemy) {
			taskTable[(int)skillGaugeState].funcTable();
		}	
		
		par = spineChara.currentSkillGauge / spineChara.maxSkillGauge;
		gaugeWidth = maxGaugeWidth * par;
		rectTransForm.sizeDelta = new Vector2(gaugeWidth, rectTransForm.sizeDelta.y);
		MaxGaugeProc();
		UpdateGaugeColor();
	}
	
	private void Accumulate()
	{
		if (spineChara.currentSkillGauge >= spineChara.maxSkillGauge) {
			skillGaugeState = SkillGaugeState.EffectCreate;
		}
	}
	
	private void EffectCreate()
	{
		int i = 0;
		// Finds this character's slot in the player list; if the character is absent, i ends at
		// the list length.
		for (; i < manager.playerSpine.Length; i++) {
			if (manager.playerSpine[i] == spineChara) {
				break;
			}
		}
		
		Vector3 pos;
		pos = new Vector3();
		// Slots are spaced 4.4 units apart starting at -4.4, so slots 0, 1 and 2 give x values of
		// -4.4, 0 and 4.4.
		pos.x = -4.4f + i * 4.4f;
		pos.y = 0.0f;
		pos.z = -6.5f;
		if (!Manager.isNoSpark) {
			objMagicball = (GameObject)Instantiate(manager.resident.assetAccumulateEffect as GameObject, pos, Quaternion.identity);
			spfxObjMagicball = objMagicball.GetComponent<SPFX.SPFXInstance>();
			spfxObjMagicball.DrawLayer = SPFX.eDrawLayer.DrawLayer_Default;						
			// Replays the charge effect each time it stops, which keeps it looping until
			// EffectDelete destroys it.
			spfxObjMagicball.StoppedEvent = (spfxObj) => {
				spfxObjMagicball.Play();
			};
			
			SoundManager.GetInstance().PlaySE("010_se_bttl_cd_end", true, false);
		}
		// Added even when the no-spark flag skipped the effect.
		MaxSprite ms = spineChara.gameObject.AddComponent<MaxSprite>();
		ms.spineChara = spineChara;
		skillGaugeState = SkillGaugeState.EffectLoop;	
	}
	
	
	private void EffectLoop()
	{
		// Any drop below the maximum leaves the looping state.
		if (spineChara.currentSkillGauge < spineChara.maxSkillGauge) {
			skillGaugeState = SkillGaugeState.EffectDelete;		
		}
	}
	
	private void EffectDelete()
	{
		Destroy(objMagicball);	
		skillGaugeState = SkillGaugeState.Accumulate;	
	}
	
	public void EnableAccumulateEffect(float playTime)
	{
		// There is nothing to fade before the charge effect exists.
		if (null == spfxObjMagicball) {
			return;	
		}
		// Each call adds another OpacityControll component, given the effect, the duration and a
		// target alpha of 1.
		OpacityControll cc = spfxObjMagicball.gameObject.AddComponent<OpacityControll>();
		cc.spfx = spfxObjMagicball;
		cc.playTime = playTime;
		cc.endAlpha = 1.0f;
	}
	
	public void DisableAccumulateEffect(float playTime)
	{
		if (null == spfxObjMagicball) {
			return;	
		}
		OpacityControll cc = spfxObjMagicball.gameObject.AddComponent<OpacityControll>();
		cc.spfx = spfxObjMagicball;
		cc.playTime = playTime;
		cc.endAlpha = 0.0f;
	}
	
	public void EnableSkillGauge()
	{
		if (null == objSkillGauge) {
			return;
		}
		objSkillGauge.SetActive(true);
	}
	
	public void DisableSkillGauge()
	{
		if (null == objSkillGauge) {
			return;
		}
		objSkillGauge.SetActive(false);
	}
	
	public void FadeOut()
	{
		ColorControll cc;
		
		// Three separate ColorControll components target transparent white for the background, bar
		// and frame over half a second, and the bar image is also disabled at once.
		cc = gameObject.AddComponent<ColorControll>();
		cc.image = imageBackGround;
		cc.playTime = 0.5f;
		cc.targetColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		cc = gameObject.AddComponent<ColorControll>();
		cc.image = imageGauge;
		cc.playTime = 0.5f;
		cc.targetColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		imageGauge.enabled = false;

		cc = gameObject.AddComponent<ColorControll>();
		cc.image = imageFrame;
		cc.playTime = 0.5f;
		cc.targetColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	}
	
	void UpdateGaugeColor()
	{
		// Example: at 60 frames per second the value drops by 0.025 a frame normally, or by about
		// 0.0067 when the gauge is exactly full, so a flash fades more slowly at the maximum.
		float damp = Time.deltaTime * 1.5f;
		if (spineChara.currentSkillGauge == spineChara.maxSkillGauge) {
			damp = Time.deltaTime * 0.4f;
		}
		gaugeColorValue -= damp;
		// Clamped so the bar never goes darker than 0.6 grey.
		if (gaugeColorValue < 0.6f) {
			gaugeColorValue = 0.6f;
		}
		
		gaugeColor.r = gaugeColorValue;
		gaugeColor.g = gaugeColorValue;
		gaugeColor.b = gaugeColorValue;
		
		imageGauge.color = gaugeColor;
	}
	
	public void StartFlash()
	{
		gaugeColorValue = 1.0f;
	}
	
	private void MaxGaugeProc()
	{
		// Only an exactly full gauge accumulates time, and every 0.8 seconds it restarts the
		// flash; the timer is not reset when the gauge drops, so it resumes from its old value on
		// the next fill.
		if (spineChara.currentSkillGauge == spineChara.maxSkillGauge) {
			maxGaugeTimer += Time.deltaTime;
			if (maxGaugeTimer > 0.8f) {
				maxGaugeTimer = 0.0f;
				StartFlash();		
			}
		}
	}
	
	public void DeleteSkillChargeEffect()
	{
		if (null != spfxObjMagicball) {
			Destroy(spfxObjMagicball);
		}
	}
}
