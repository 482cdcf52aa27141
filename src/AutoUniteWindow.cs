using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AutoUniteWindow : MonoBehaviour
{
	private const int UNITE_PERCENT = 10;
	private static float STATUS_ITEM_HEIGHT = 35;
	private static int STATUS_GAUGE_MAX_WIDTH = 280;
	private static string[] STATUS_GAUGE_SPRITE_NAMES = new string[]{
			"unite",
			"hp",
			"str",
			"mp",
			"def",
			"agi"
	};

	public GameObject tutorialCircle;
    public UITexture hand;
    public GameObject handPosition;
    public UIPanel tutorialPanel;
	public GameObject meta1;
	public System.Action onClose;
	public UIPanel panel;
	public UIPanel frontPanel;
	public GameObject statusBase;
	public UILabel descriptionLabel;
	public TweenScale descriptionTweenScale;
	public GameObject medalPosObject;
	public GameObject prefabMenuMedal;
	public GameObject statusRoot;
	public Script_SpriteStudio_PartsRoot effectLogo;
	public Script_SpriteStudio_PartsRoot effectLight01;
	public Script_SpriteStudio_PartsRoot effectLight02;
	public Script_SpriteStudio_PartsRoot effectFlashMedal;
	public Script_SpriteStudio_PartsRoot effectFlashLogo;
	public Script_SpriteStudio_PartsRoot effectBase02_1;
	public Script_SpriteStudio_PartsRoot effectBase02_2;
	public Script_SpriteStudio_PartsRoot effectBase01;
	public Script_SpriteStudio_DrawManagerView effectRoot;
	public Script_SpriteStudio_DrawManagerView effectRoot2;
	public CommonButton nextButton;
	public GameObject statusWindow;
	public TweenScale statusWindowTweenScale;

	private AppData appData;
	private StatusSprite[] statusSprites;
	private MenuMedal menuMedal;
	private LinkedList<UserMedalData> materialUserMedals;
	private LinkedList<UniteData> uniteDataList;
	private UserMedalData targetUserMedal;

	public class StatusSprite
	{
		public GameObject obj;
		public UILabel nameLabel;
		public UILabel currentValueLabel;
		public UILabel addValueLabel;

		public StatusSprite(GameObject obj)
		{
			this.obj = obj;
			this.nameLabel = this.obj.transform.Find("Name").GetComponent<UILabel>();
			this.currentValueLabel = this.obj.transform.Find("CurrentValue").GetComponent<UILabel>();
			this.addValueLabel = this.obj.transform.Find("AddValue").GetComponent<UILabel>();
		}
	}

	public void FirstUnite()
	{
		meta1 = Instantiate(AppMain.GetInstance().ResourceLoad("Prefabs/Prologue/QuestSelect1")) as GameObject;
		meta1.transform.parent = tutorialPanel.gameObject.transform;
		meta1.gameObject.transform.SetScale(1f,1f,1f);
		meta1.gameObject.transform.SetPosY(-350f);
		UILabel metaText = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		metaText.text = "持っているメダルと同じ\nメダルを手に入れたとき、\nソウルブックがメダルを\nユナイト（強化合成）\nしてくれるわ！";
		metaText.gameObject.transform.SetPosY(-30f);
		UISprite waitIcon = meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
		waitIcon.gameObject.SetActive(true);
		UITexture hand = meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
		hand.gameObject.SetActive(true);
        // Tutorial pages are chained by replacing the shared click handler; each step clears it
        // first so a single tap cannot advance two pages.
        QuestSelect1.GetInstance().eventListener.onClick = UniteCountDescription;
		this.nextButton.Disable();

	}

	private void UniteCountDescription(GameObject obj)
	{
		QuestSelect1.GetInstance().eventListener.onClick = null;
		meta1.gameObject.transform.SetPosY(450f);
		UILabel metaText = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		metaText.text = "ユナイトの数が増えれば\n増えるほど、\nソウルメダルの能力が\n上がっていくの。";
		metaText.gameObject.transform.SetPosY(-40f);
        tutorialCircle.gameObject.transform.SetPosXY(0, -267);
        tutorialCircle.gameObject.SetActive(true);
        QuestSelect1.GetInstance().eventListener.onClick = GrowMedalDescription;
        this.nextButton.Disable();
    }

	private void GrowMedalDescription(GameObject obj)
	{
        QuestSelect1.GetInstance().eventListener.onClick = null;
        UILabel metaText = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		metaText.text = "何度もメダルを手に入れて、\n強いメダルに\n育てていきましょう！";
		metaText.gameObject.transform.SetPosY(-30f);
		QuestSelect1.GetInstance().eventListener.onClick = CloseMeta;
	}

	private void CloseMeta(GameObject obj)
	{
		this.nextButton.Enable();
		QuestSelect1.GetInstance().eventListener.onClick = null;
		tutorialPanel.gameObject.SetActive(false);
		// Setting the key to 0 marks the tutorial as seen; Save writes it to disk right away.
		PlayerPrefs.SetInt("isFirstUnite",0);
		PlayerPrefs.Save();
	}


    public void Awake()
	{
		this.appData = AppData.GetInstance();
		this.gameObject.SetActive(false);

		this.statusSprites = new StatusSprite[6];
		// Centres the six rows on the root: with a 35 height the offset is 35*6/2 - 17.5 = 87.5,
		// so rows run from 87.5 down to -87.5.
		float heightHarf = STATUS_ITEM_HEIGHT * this.statusSprites.Length / 2 - STATUS_ITEM_HEIGHT / 2;

		for (int i = 0; i < this.statusSprites.Length; ++i) {
			GameObject obj = this.statusBase.Clone(this.statusRoot);
			obj.SetActive(true);
			this.statusSprites[i] = new StatusSprite(obj);
			obj.transform.localPosition = new Vector3(0, heightHarf - i * STATUS_ITEM_HEIGHT, 0);
		}

		this.menuMedal = this.prefabMenuMedal.Clone<MenuMedal>(this.medalPosObject);
		this.menuMedal.SetDepth(1);
		this.menuMedal.SetAttributeEnable(true);
		this.menuMedal.SetRangeEnable(true);
		this.menuMedal.SetRareEnable(true);
	}

	public void Show(LinkedList<UserMedalData> materialUserMedals, CommonWindow parentWindow, LinkedList<UniteData> uniteDataList)
	{
		// With no material the window stays hidden and escape is not disabled, so onClose never
		// fires.
		if (materialUserMedals.Count == 0) {
			return;
		}

		AppMain.GetInstance().DisableEscape();
		this.materialUserMedals = materialUserMedals;
		this.uniteDataList = uniteDataList;

		this.gameObject.SetActive(true);
		if (parentWindow == null) {
			// With no parent window the unite window is moved up two levels and uses a fixed depth
			// instead of a parent-relative sorting order.
			this.gameObject.transform.parent = this.gameObject.transform.parent.gameObject.transform.parent.transform;
			this.panel.depth = 100;
		} else {
			this.panel.sortingOrder = parentWindow.panel.sortingOrder + 100;
			this.panel.depth = this.panel.sortingOrder;
		}
		this.frontPanel.sortingOrder = this.panel.sortingOrder + 20;
		this.frontPanel.depth = this.frontPanel.sortingOrder;
		// The effect layer is placed between the main panel (+0) and the front panel (+20);
		// UNITE_PERCENT is 10, so this is panel order + 10, and changing the constant moves the
		// effect layer too.
		this.effectRoot.GetComponent<Renderer>().sortingOrder = this.panel.sortingOrder + UNITE_PERCENT;
		this.effectRoot2.GetComponent<Renderer>().sortingOrder = this.panel.sortingOrder + 30;

		this.SetupNextUnite();
	}

	// 「次へ」ボタン押下時のコールバック.
	public void OnClickNext() {
		
		// Each press consumes one pair from the lists; once they are empty the window closes and
		// re-enables escape, which Show disabled.
		if (this.materialUserMedals.Count > 0) {
			this.SetupNextUnite();
		}else{
			if (this.onClose != null) {
				this.onClose();
			}
			this.gameObject.SetActive(false);
			AppMain.GetInstance().EnableEscape();
		}
	}

	private void StartFlashMedalEffect() {
		this.effectFlashMedal.gameObject.SetActive(true);
		this.effectFlashMedal.AnimationPlay();
	}
	
	private void StartFlashLogoEffect() {
		this.effectFlashLogo.gameObject.SetActive(true);
		this.effectFlashLogo.AnimationPlay();
	}
	
	private void StartBase02_1Effect() {
		this.menuMedal.gameObject.SetActive(true);
		this.effectBase02_1.gameObject.SetActive(true);
		this.effectBase02_1.AnimationPlay();
	}

	private void StartBase02_2Effect() {
		this.effectBase02_2.gameObject.SetActive(true);
		this.effectBase02_2.AnimationPlay();
	}

	private void StartBase01Effect() {
		this.effectBase01.gameObject.SetActive(true);
		this.effectBase01.AnimationPlay();
	}
	
	private void StartLogoEffect() {
		this.effectLogo.gameObject.SetActive(true);
		this.effectLogo.AnimationPlay();
	}

	private void StartLight01Effect() {
		this.effectLight01.gameObject.SetActive(true);
		this.effectLight01.AnimationPlay();
	}
	
	private void StartLight02Effect() {
		this.effectLight02.gameObject.SetActive(true);
		this.effectLight02.AnimationPlay();
	}
	
	// ステータスと説明文.
	private void StartAnimationForStatusAndDescription() {
		this.descriptionLabel.gameObject.SetActive(true);
		this.descriptionTweenScale.ResetToBeginning();
		this.descriptionTweenScale.PlayForward();
		
	}
	
	private void StartAnimationForStatusAndDescription2() {
		this.statusWindow.SetActive(true);
		this.statusWindowTweenScale.ResetToBeginning();
		this.statusWindowTweenScale.PlayForward();
	}

	private void DisplayNextButton() {
		if (this.nextButton != null) {
			this.nextButton.gameObject.SetActive(true);
		}
	}

	// ユナイトする.
	private void SetupNextUnite()
	{
		SoundManager.GetInstance().PlaySeDucking("042_jimgle_gacha_unite", isForce: true);

		this.effectFlashMedal.gameObject.SetActive(false);
		this.effectFlashLogo.gameObject.SetActive(false);
		this.effectBase02_1.gameObject.SetActive(false);
		this.effectBase02_2.gameObject.SetActive(false);
		this.effectBase01.gameObject.SetActive(false);
		this.effectLogo.gameObject.SetActive(false);
		this.effectLight01.gameObject.SetActive(false);
		this.effectLight02.gameObject.SetActive(false);
		this.menuMedal.gameObject.SetActive(false);
		this.statusWindow.SetActive(false);
		this.descriptionLabel.gameObject.SetActive(false);

		// Reads the head of both lists before they are shrunk below; the two lists are consumed in
		// step, so the Nth material medal pairs with the Nth unite data and both must hold at
		// least one entry here. The gains go onto the player's own medal of the same master medal
		// (the material itself when the player holds no other).
		UserMedalData materialUserMedal = this.materialUserMedals.First.Value;
		UniteData uniteData = this.uniteDataList.First.Value;
		this.targetUserMedal = this.appData.userMedals.Values.FirstOrDefault(m => m.masterMedal.id == materialUserMedal.masterMedal.id && m != materialUserMedal) ?? materialUserMedal;
		this.menuMedal.gameObject.SetActive(false);

		// Each effect is stopped and given a play count before its delayed start, so a repeat
		// unite replays from the beginning; PlayTimes 0 is used for the looping layers and 1 for
		// the one-shot ones.
		this.effectFlashMedal.AnimationStop();
		this.effectFlashMedal.PlayTimes = 1;
		// Timeline in seconds: flash medal and base01 at 0, flash logo, base02_1 (which also shows
		// the medal) and light01 at 0.5, logo at 0.6, base02_2 at 1.0, description at 1.3, light02
		// at 1.5, status window at 1.8, and the next button at 2.5.
		Invoke("StartFlashMedalEffect", 0.0F);

		this.effectFlashLogo.AnimationStop();
		this.effectFlashLogo.PlayTimes = 1;
		Invoke("StartFlashLogoEffect", 0.5F);

		this.effectBase02_1.AnimationStop();
		this.effectBase02_1.PlayTimes = 0;
		Invoke("StartBase02_1Effect", 0.5F);

		this.effectBase02_2.AnimationStop();
		this.effectBase02_2.PlayTimes = 0;
		Invoke("StartBase02_2Effect", 1.0F);

		this.effectBase01.AnimationStop();
		this.effectBase01.PlayTimes = 1;
		Invoke("StartBase01Effect", 0.0F);

		this.effectLogo.AnimationStop();
		this.effectLogo.PlayTimes = 1;
		Invoke("StartLogoEffect", 0.6F);
		
		this.effectLight01.AnimationStop();
		this.effectLight01.PlayTimes = 0;
		Invoke("StartLight01Effect", 0.5F);
		
		this.effectLight02.AnimationStop();
		this.effectLight02.PlayTimes = 0;
		Invoke("StartLight02Effect", 1.5F);
	
		Invoke("StartAnimationForStatusAndDescription", 1.3F);
		Invoke("StartAnimationForStatusAndDescription2", 1.8F);
		Invoke("DisplayNextButton", 2.5F);
		
		// 先頭の合成データを削除.
		this.uniteDataList.RemoveFirst();
		
		// 先頭の素材メダルを削除.
		this.materialUserMedals.RemoveFirst();
		// The material medal is dropped from the owned set as well, because its stats are merged
		// into the medal shown here.
		this.appData.userMedals.Remove(materialUserMedal.id);

		int getValue = 0;
		int addValue = 0;

		for (int i = 0; i < this.statusSprites.Length; ++i) {
			switch (i) {
			case 0:
				addValue = uniteData.uniteCountAdd;
				this.targetUserMedal.uniteCount += addValue;
				this.statusSprites[i].nameLabel.text = "Unite数";
				// The shown value is the base from uniteData plus the gain, e.g. life 120 with
				// lifeAdd 12 shows "132 (+12)"; the running total on the medal is accumulated
				// separately in the line above.
				getValue = uniteData.uniteCount + addValue;
				break;
			case 1:
				addValue = uniteData.lifeAdd;
				this.targetUserMedal.uniteLife += addValue;
				this.statusSprites[i].nameLabel.text = "体力";
				getValue = uniteData.life + addValue;
				break;
			case 2:
				addValue = uniteData.attackAdd;
				this.targetUserMedal.uniteAttack += addValue;
				this.statusSprites[i].nameLabel.text = "攻撃力";
				getValue = uniteData.attack + addValue;
				break;
			case 3:
				addValue = uniteData.intelligenceAdd;
				this.targetUserMedal.uniteIntelligence += addValue;
				this.statusSprites[i].nameLabel.text = "魔力";
				getValue = uniteData.intelligence + addValue;
				break;
			case 4:
				addValue = uniteData.defenseAdd;
				this.targetUserMedal.uniteDefense += addValue;
				this.statusSprites[i].nameLabel.text = "防御力";
				getValue = uniteData.defense + addValue;
				break;
			case 5:
				addValue = uniteData.agilityAdd;
				this.targetUserMedal.uniteAgility += addValue;
				this.statusSprites[i].nameLabel.text = "すばやさ";
				getValue = uniteData.agility + addValue;
				break;
			}

			this.statusSprites[i].currentValueLabel.text = string.Format("{0}", getValue);
			// NGUI colour tags put the "+N" in yellow inside white brackets; a zero or negative
			// gain shows no suffix.
			this.statusSprites[i].addValueLabel.text = addValue > 0 ? string.Format("[ffffff]([ffdd00]+{0}[ffffff])", addValue) : string.Empty;


		}

		// The rank only ever rises: a material of higher rarity raises the medal, while an equal
		// or lower one leaves it unchanged.
		if (materialUserMedal.rarity > this.targetUserMedal.rarity) {
			SoundManager.GetInstance().PlaySE("051_se_medal_rankup", true, false);
			this.descriptionLabel.text = "メダルどうしの同化により、\nランクアップし、強化された。";
			this.targetUserMedal.rarity = materialUserMedal.rarity;
		}else{
			this.descriptionLabel.text = "メダルどうしの同化により、\n強化された。";
		}

		this.menuMedal.SetUserMedalIgnore(this.targetUserMedal.masterMedal.id);
		// The frame uses the material's rarity, which after the check above matches the medal's
		// rarity only when it ranked up.
		this.menuMedal.frameSprite.spriteName = string.Format("rank{0}", materialUserMedal.rarity);
		this.menuMedal.SetUserMedal(this.targetUserMedal.masterMedal.id);
	}

	private int calcUniteAddStatus(int materialMedalStatus)
	{
		// Ten percent, truncated toward zero, with a floor of 1 for any non-zero stat: 35 gives 3,
		// 7 gives 1, and 0 gives 0.
		int ret = (int)(materialMedalStatus * (UNITE_PERCENT*0.01));
		if (materialMedalStatus == 0) {
			return 0;
		}
		if(ret == 0) {
			return 1;
		}
		return ret;
	}
	
}
