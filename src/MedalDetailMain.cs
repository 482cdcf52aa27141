using System.Collections.Generic;
using UnityEngine;

public class MedalDetailMain : MonoBehaviour
{
	public TweenPosition handTweenPosition;
	public GameObject[] handTweenObjArray;
	public GameObject tutorialCircle;
	public UITexture hand;
	public GameObject handPosition;
	public UIPanel tutorialPanel;
	
	public GameObject meta1;

	public CommonButton sceneBackButton;

	public CommonButton abilityWindowButtonOk;
	public UIPanel abilityWindowTutorialPanel;
    

	public UserMedalData userMedalData;

	private enum StatusAddType
	{
		Unite,
		Ability,
		Max,
	}
	public GameObject statusObj;
    public GameObject medalPosition;
	public GameObject rankSpritePosObject;
	public GameObject prefabRankSprite;
	private MedalRankSprite rankSprite;

	public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel expLabel;
    public UISprite expSprite;
    public UILabel attributeLabel;
    public UISprite attributeSprite;
    public UILabel rangeLabel;
    public UISprite rangeSprite;
    public UILabel calcTypeLabel;
    public UILabel uniteCountLabel;

	public GameObject statusViewObj;
	private StatusView statusView;
    private MenuMedal menuMedal;

	// ページの管理
	public GameObject pagePosition;
	private UISprite[] pageIconArray;
	private int pageMax = -1;
	private int pageNow;

	public CommonFlick commonFlick;

	public TweenPosition tweenPosition;
	public GameObject[] tweenObjArray;

	// スキルのリスト
	public GameObject skillViewRoot;
	public UIScrollView scrollView;
	public UICenterOnChild centerOnChild;
	public class SkillItem
	{
		public GameObject obj;
		public UISprite rangeSprite;
		public UILabel nameLabel;
		public UILabel descriptionLabel;
		public CommonButton battleButton;
		public UISprite EquipmentSprite;
		public long skillId;

		public SkillItem( GameObject obj, long skillId )
		{
			this.obj = obj;
			this.skillId = skillId;
			rangeSprite = this.obj.transform.FindChild( "RangeOriginSprite" ).GetComponent<UISprite>();
			nameLabel = this.obj.transform.FindChild( "SkillName" ).GetComponent<UILabel>();
			descriptionLabel = this.obj.transform.FindChild( "SkillDescription" ).GetComponent<UILabel>();
			battleButton = this.obj.transform.FindChild( "BattleButton" ).GetComponent<CommonButton>();
			EquipmentSprite = this.obj.transform.FindChild( "Equipment" ).GetComponent<UISprite>();
		}
	}

	/// <summary>
	/// タブの表示データ
	/// </summary>
	[System.Serializable]
	public class TabData
	{
		public UISprite back;
		public UILabel label;

		public void Enable()
		{
			if( back != null )
			{
				back.spriteName = "tab_active";
			}
			if( label != null )
			{
				label.color = Color.black;
			}
		}

		public void Disable()
		{
			if( back != null )
			{
				back.spriteName = "tab";
			}
			if( label != null )
			{
				label.color = Color.white;
			}
		}
	}

	SkillItem[] skillItems;
	public CommonButton nextButton;
	public CommonButton backButton;

	public SkillItem selectedSkillData;
	public GameObject parentSkillObj;
	public GameObject parentNoSkillObj;
		
	// ランクアップウィンドウ
	public CommonButton rankUpButton;
	private RankUpWindow rankuUpWindow;


	// 表示用
	public GameObject basePage;
	public GameObject baseSkill;
	
	public GameObject prefabAbilityWindow;
	public GameObject prefabStatusView;
	public GameObject prefabRankUpWindow;
	public GameObject prefabMenuMedal;
	
	public CommonButton abilityButton;
	public UILabel abilityLabel;
	private AbilityWindow abilityWindow;

	private bool isMyMedal;

	// タブのデータ
	private TabData selectTab;
	/// <summary>
	/// ステータスのタブ
	/// </summary>
	public TabData statusTab;
	/// <summary>
	/// スキルのタブ
	/// </summary>
	public TabData skillTab;
	private UILabel labelLifeValue;
	private UILabel labelAttackValue;
	private UILabel labelIntelligenceValue;
	private UILabel labelDefenseValue;
	private UILabel labelAgilityValue;
	private UILabel labelUniteValue;
	private UILabel labelAttackTypeValue;

	private UILabel labelLifeAddValue;
	private UILabel labelAttackAddValue;
	private UILabel labelIntelligenceAddValue;
	private UILabel labelDefenseAddValue;
	private UILabel labelAgilityAddValue;

	public SkeletonAnimation spine;
	public CommonButton okButton;

	public AppData appData;

	public UITexture medalIllastTexture;
	public UISprite rankUpNotice;
	public UISprite abilityNotice;



	private void Start()
	{         
		appData = AppData.GetInstance();
		userMedalData = appData.selectDetailMedal;
		// The hand-off from SetMedal is cleared, so each opening of the screen must set the medal
		// again.
		appData.selectDetailMedal = null;
		// A medal that is not in the player's own collection is shown read-only. The ability and
		// rank-up buttons are hidden below, and SetSkill never shows the equip button.
		isMyMedal = appData.userMedals.ContainsKey( userMedalData.id );

		Transform statusBg = gameObject.transform.FindChild( "StatusBG" );
		labelLifeValue = statusBg.FindChild( "LabelLifeValue" ).GetComponent<UILabel>();
		labelAttackValue = statusBg.FindChild( "LabelAttackValue" ).GetComponent<UILabel>();
		labelIntelligenceValue = statusBg.FindChild( "LabelIntelligenceValue" ).GetComponent<UILabel>();
		labelDefenseValue = statusBg.FindChild( "LabelDefenseValue" ).GetComponent<UILabel>();
		labelAgilityValue = statusBg.FindChild( "LabelAgilityValue" ).GetComponent<UILabel>();
		labelUniteValue = statusBg.FindChild( "LabelUniteValue" ).GetComponent<UILabel>();
		labelAttackTypeValue = statusBg.FindChild( "LabelAttackTypeValue" ).GetComponent<UILabel>();
		labelLifeAddValue = statusBg.FindChild( "LabelLifeAddValue" ).GetComponent<UILabel>();
		labelAttackAddValue = statusBg.FindChild( "LabelAttackAddValue" ).GetComponent<UILabel>();
		labelIntelligenceAddValue = statusBg.FindChild( "LabelIntelligenceAddValue" ).GetComponent<UILabel>();
		labelDefenseAddValue = statusBg.FindChild( "LabelDefenseAddValue" ).GetComponent<UILabel>();
		labelAgilityAddValue = statusBg.FindChild( "LabelAgilityAddValue" ).GetComponent<UILabel>();

		rankSprite = prefabRankSprite.Clone<MedalRankSprite>( rankSpritePosObject );
		rankSprite.SetRank( userMedalData.rarity );
		
		CreateStatus();

		{
			GameObject window = prefabAbilityWindow.Clone( gameObject );
			abilityWindow = window.GetComponent<AbilityWindow>();
			abilityWindow.mainWindow.onClose = delegate(CommonWindow window1) 
			{
				UpdateSkill();
				UpdateStatus();
				UpdateStatus2();
				UpdateButtons();
			};
		}

		{
			GameObject window = prefabRankUpWindow.Clone( gameObject );
			rankuUpWindow = window.GetComponent<RankUpWindow>();
			// After a rank-up the entry is read again from appData.userMedals, because the window
			// may have stored new data. Every view is then redrawn from it.
			rankuUpWindow.onClose = delegate() 
			{
				userMedalData = appData.userMedals[ userMedalData.id ];
				UpdateSkill();
				UpdateStatus();
				UpdateStatus2();
				UpdateButtons();
				
				menuMedal.SetUserMedal( userMedalData.id );
				rankSprite.SetRank( appData.userMedals[ userMedalData.id ].rarity );
				
				rankUpNotice.gameObject.SetActive( appData.userMedals[ userMedalData.id ].isEnabledRankUp );
			};
		}

		commonFlick.onFlickRight = OnClickBackPage;
		commonFlick.onFlickLeft = OnClickNextPage;

		UpdateButtons();
		OnClickTabSkill();

		// A newly obtained medal shows only the OK button; the page arrows, rank-up and ability
		// buttons are hidden. The flag is reset after this so it applies to one opening only.
		if( appData.medalDetailsStartedForNewMedal )
		{
			nextButton.gameObject.SetActive( false );
			backButton.gameObject.SetActive( false );
		}
		okButton.gameObject.SetActive( appData.medalDetailsStartedForNewMedal );
		rankUpButton.gameObject.SetActive( !appData.medalDetailsStartedForNewMedal );
		backButton.gameObject.SetActive( !appData.medalDetailsStartedForNewMedal );
		abilityButton.gameObject.SetActive( !appData.medalDetailsStartedForNewMedal );
		appData.medalDetailsStartedForNewMedal = false;

		if( !isMyMedal )
		{
			buttonDisable();
		}

		// prologueState comes from PlayerPrefs, and -1 means not set. The rank-up notice appears
		// only from tutorial step 13 on, and the button stays disabled before step 11.
		if( userMedalData.isEnabledRankUp && PlayerPrefs.GetInt("prologueState",-1) >= 13 )
		{
			rankUpNotice.gameObject.SetActive( true );
		}
		
		if( PlayerPrefs.GetInt("prologueState",-1) < 11 )
		{
			rankUpButton.Disable();
		}
		
		UpdateSkill();

		// Steps 9 and 12 are the guided ability and rank-up prompts. The scene back button is
		// locked and the prompt is placed under tutorialPanel.
		if( PlayerPrefs.GetInt("prologueState",-1) == 9 || PlayerPrefs.GetInt("prologueState",-1) == 12 )
		{
			sceneBackButton = gameObject.transform.Find("Button/BackButton").GetComponent<CommonButton>();
			sceneBackButton.Disable();

			
			meta1 = GameObject.Instantiate(AppMain.GetInstance().ResourceLoad ("Prefabs/Prologue/QuestSelect1")) as GameObject;
			meta1.transform.parent = tutorialPanel.gameObject.transform;
			meta1.transform.SetScale(1f,1f,1f);
			
			UILabel text = meta1.gameObject.transform.Find ("Background/Text").GetComponent<UILabel> ();
			
			// アビリティの表示
			if( PlayerPrefs.GetInt("prologueState",-1) == 9 )
			{
				rankUpButton.Disable();

				text.text = "ここはメダルのパラメーターが見れるわ。\n\nアビリティ獲得のボタンをタップし、アビリティツリーを開いて！";
			}
			
			// ランクアップ
			if( PlayerPrefs.GetInt("prologueState",-1) == 12 )
			{
				handPosition.gameObject.transform.SetPosX (300);
				tutorialCircle.gameObject.transform.SetPosX (150);
				
				abilityButton.Disable();
				text.text = "ランクアップのボタンをタップして！";
			}
			
			text.gameObject.transform.SetPosY(-50);
			
			hand.gameObject.SetActive (true);
			tutorialCircle.SetActive (true);
		}
		
		if( PlayerPrefs.GetInt("prologueState",-1) == 10 || PlayerPrefs.GetInt("prologueState",-1) == 11 )
		{	
			rankUpButton.Disable();
		}
		
	}
	
	private void Update()
	{
		// Every frame, the tweened object's local position is copied to each follower object, so
		// they all move as one.
		foreach( GameObject handTween in handTweenObjArray )
		{
			handTween.transform.localPosition = handTweenPosition.transform.localPosition;
		}
		
		Vector3 tweenPositionLocal = tweenPosition.transform.localPosition;
		
		foreach( GameObject tween in tweenObjArray )
		{
			tween.transform.localPosition = tweenPositionLocal;
		}

	}

	void CreateStatus()
	{
		statusView = prefabStatusView.Clone<StatusView>( statusViewObj );
		statusView.Init( (int)StatusAddType.Max );

		statusView.SetTotalName( "総合" );
		statusView.SetAddName( (int)StatusAddType.Unite, "UNITE" );
		statusView.SetAddName( (int)StatusAddType.Ability, "アビリティ" );

		statusView.SetDepth( 6, 20 );

		menuMedal = prefabMenuMedal.Clone<MenuMedal>( medalPosition );
		menuMedal.SetUserMedal( userMedalData );
		menuMedal.SetMedalIllustTex(medalIllastTexture);
		
		menuMedal.SetDepth( 3 );
		
		menuMedal.SetRangeEnable( false );
		menuMedal.SetAttributeEnable( false );
		menuMedal.SetRareEnable( false );
		
		menuMedal.medalAtlas.transform.localScale = Vector3.one * 0.8f;
		menuMedal.frameSprite.transform.localScale = Vector3.one * 0.8f;
		
		nameLabel.text = userMedalData.masterMonster.name;
		
		UIWidget nameWidget = nameLabel.GetComponent<UIWidget>();
		if( nameWidget != null )
		{
			Vector3 pos = nameLabel.transform.localPosition;
			pos.x = -nameWidget.width / 2;
			nameWidget.transform.localPosition = pos;
		}
		
		levelLabel.text = string.Format( "LV.{0,3}/{1,3}", userMedalData.level, userMedalData.levelMax );
		
		UIWidget medalIconWidget = menuMedal.medalAtlas.GetComponent<UIWidget>();
		UIWidget levelWidget = levelLabel.GetComponent<UIWidget>();
		
		if( medalIconWidget != null && levelWidget != null )
		{
			Vector3 pos = menuMedal.transform.localPosition;
			// The medal is shifted by half the width difference between the level label and the
			// medal icon at 0.8 scale, so the two line up.
			pos.x += ( levelWidget.width - medalIconWidget.width * 0.8f ) / 2;
			menuMedal.transform.localPosition = pos;
		}
		
		attributeLabel.text = ConstData.ATTRIBUTE_TEXT_NAMES [( int )userMedalData.masterMonster.attribute];
		attributeSprite.spriteName = ConstData.ATTRIBUTE_ICON_NAMES [( int )userMedalData.masterMonster.attribute];
		
		rangeLabel.text = ConstData.RANGE_TEXT_NAMES [( int )userMedalData.masterMonster.range];
		rangeSprite.spriteName = ConstData.RANGE_ICON_NAMES [( int )userMedalData.masterMonster.range];
		rangeSprite.gameObject.SetActive( false );

		calcTypeLabel.text = ConstData.CALE_TYPE_NAMES [( int )userMedalData.masterMonster.calckType];
		
		// The bar shows experience within the current level, taken from the cumulative exp in the
		// level table. Example: thresholds 100 and 250 with exp 160 give "60/150" and a fill of
		// 0.4. At the top of the table the label is left unchanged.
		int nextlevel = userMedalData.level + 1;
		if( nextlevel < appData.masterMedalLevelUps.Count )
		{
			int levelup_exp = appData.masterMedalLevelUps[userMedalData.level].exp;
			int nextlevelup_exp = appData.masterMedalLevelUps[nextlevel].exp;
			
			expLabel.text = string.Format( "{0}/{1}", userMedalData.exp - levelup_exp, nextlevelup_exp - levelup_exp);
			expSprite.fillAmount = (float)(userMedalData.exp - levelup_exp) / (float)(nextlevelup_exp - levelup_exp);
		}

		UpdateStatus();
		UpdateStatus2();
	}

	/// <summary>
	/// The tutorial chain for step 13 runs through three taps: first LvLimitIncrease, then
	/// IncreaseAbilityCheck, then GoBackQuest. Each step clears the click handler before it sets
	/// the next one.
	/// </summary>
	private void LvLimitIncrease()
	{
		meta1.gameObject.SetActive(true);
		meta1.gameObject.transform.SetPosY(-350);

		UILabel text = meta1.gameObject.transform.Find ("Background/Text").GetComponent<UILabel> ();
		text.text = "LV上限が上がってるでしょ。\nこうやって強くなっていくのよ。";

		tutorialCircle.gameObject.transform.SetPosX (-240);
		tutorialCircle.gameObject.transform.SetPosY (440);

		UISprite wait = meta1.gameObject.transform.Find ("WaitIcon").GetComponent<UISprite> ();
		wait.gameObject.SetActive(true);

		UITexture hand = meta1.gameObject.transform.Find ("HandPosition/Hand").GetComponent<UITexture> ();
		hand.gameObject.SetActive(true);

		meta1.gameObject.transform.Find ("Background").GetComponent<UIEventListener> ().onClick = IncreaseAbilityCheck;

		tutorialCircle.gameObject.SetActive (true);
	}

	private void IncreaseAbilityCheck(GameObject obj)
	{
		meta1.gameObject.transform.Find ("Background").GetComponent<UIEventListener> ().onClick = null;

		tutorialCircle.gameObject.transform.SetPosX (-150);
		tutorialCircle.gameObject.transform.SetPosY (-350);

		meta1.gameObject.transform.SetPosY (430);

		UILabel text = meta1.gameObject.transform.Find ("Background/Text").GetComponent<UILabel> ();
		text.text = "増えたアビリティは後で確認しておいてね！";

		meta1.gameObject.transform.Find ("Background").GetComponent<UIEventListener> ().onClick = GoBackQuest;
	}

	private void GoBackQuest(GameObject obj)
	{
		meta1.gameObject.transform.Find ("Background").GetComponent<UIEventListener> ().onClick = null;

		UISprite wait = meta1.gameObject.transform.Find ("WaitIcon").GetComponent<UISprite> ();
		wait.gameObject.SetActive(false);
		
		UITexture hand = meta1.gameObject.transform.Find ("HandPosition/Hand").GetComponent<UITexture> ();
		hand.gameObject.SetActive(false);

		tutorialCircle.gameObject.transform.SetPosX (-270);
		tutorialCircle.gameObject.transform.SetPosY (-465);
		
		UILabel text = meta1.gameObject.transform.Find ("Background/Text").GetComponent<UILabel> ();
		text.text = "さぁ、クエストに戻りましょう。";

		this.hand.gameObject.SetActive(true);

		handPosition.gameObject.transform.SetPosX (-650);
		handPosition.gameObject.transform.SetPosY (-450);
		handPosition.gameObject.transform.localRotation = Quaternion.Euler (handPosition.gameObject.transform.localEulerAngles.x, handPosition.gameObject.transform.localEulerAngles.y, 110);

		if( sceneBackButton != null )
		{
			sceneBackButton.Enable();
		}
		backButton.Enable();
	}

	void UpdateButtons()
	{
		// At step 10 only the back buttons are enabled, and rank-up handling is skipped.
		if( PlayerPrefs.GetInt("prologueState",-1)  == 10 )
		{
			if( sceneBackButton != null )
			{
				sceneBackButton.Enable();
			}
			backButton.Enable();
			return;
		}

		// At step 13 the chain starts only if the prompt object was made in Start, which happens
		// at steps 9 or 12.
		if( PlayerPrefs.GetInt("prologueState",-1) == 13 )
		{
			if( meta1 != null )
			{
				LvLimitIncrease();
				return;
			}
		}

		
        rankUpButton.gameObject.SetActive( true );

		// Rank-up is enabled only for the player's own medal when the window allows it for this
		// id.
		if( isMyMedal && rankuUpWindow.CanShowForMedal( userMedalData.id ) )
		{
            rankUpButton.Enable();
		}
		else
		{
			rankUpButton.Disable();
		}
	}
    void UpdateStatus()
    {
		int totalLife = userMedalData.life + userMedalData.uniteLife + userMedalData.abilityLife;
		int totalAttack = userMedalData.attack + userMedalData.uniteAttack + userMedalData.abilityAttack;
		int totalDefense = userMedalData.defense + userMedalData.uniteDefense + userMedalData.abilityDefense;
		int totalIntelligence = userMedalData.intelligence + userMedalData.uniteIntelligence + userMedalData.abilityIntelligence;
		int totalAgility = userMedalData.agility + userMedalData.uniteAgility + userMedalData.abilityAgility;

		statusView.SetTotal( totalLife, totalAttack, totalIntelligence, totalDefense, totalAgility );
		statusView.SetAddMedalUnite( (int)StatusAddType.Unite, userMedalData );
		statusView.SetAddMedalAability( (int)StatusAddType.Ability, userMedalData );
        
        abilityLabel.text = string.Format( "残りAP:{0}", userMedalData.abilityPoint );
        uniteCountLabel.text = userMedalData.uniteCount.ToString();
    }

    void UpdateStatus2()
    {
        levelLabel.text = string.Format( "LV.{0,3}/{1,3}", userMedalData.level, userMedalData.levelMax );
        labelLifeValue.text = string.Format( "{0}", userMedalData.life + userMedalData.uniteLife + userMedalData.abilityLife );
        labelAttackValue.text = string.Format( "{0}", userMedalData.attack + userMedalData.uniteAttack + userMedalData.abilityAttack );
        labelIntelligenceValue.text = string.Format( "{0}", userMedalData.intelligence + userMedalData.uniteIntelligence + userMedalData.abilityIntelligence );
        labelDefenseValue.text = string.Format( "{0}", userMedalData.defense + userMedalData.uniteDefense + userMedalData.abilityDefense );
        labelAgilityValue.text = string.Format( "{0}", userMedalData.agility + userMedalData.uniteAgility + userMedalData.abilityAgility );
        labelUniteValue.text = string.Format( "{0}", userMedalData.uniteCount );
        labelAttackTypeValue.text = string.Format( "{0}", ConstData.CALE_TYPE_NAMES [( int )userMedalData.masterMonster.calckType] );
        
        labelLifeAddValue.text = string.Format( "(+{0})", userMedalData.uniteLife + userMedalData.abilityLife );
        labelAttackAddValue.text = string.Format( "(+{0})", userMedalData.uniteAttack + userMedalData.abilityAttack );
        labelIntelligenceAddValue.text = string.Format( "(+{0})", userMedalData.uniteIntelligence + userMedalData.abilityIntelligence );
        labelDefenseAddValue.text = string.Format( "(+{0})", userMedalData.uniteDefense + userMedalData.abilityDefense );
        labelAgilityAddValue.text = string.Format( "(+{0})", userMedalData.uniteAgility + userMedalData.abilityAgility );
    }

    private void CreatePage(int max)
	{
		if( pageIconArray != null )
		{
			foreach( UISprite sprite in pageIconArray )
			{
				Destroy( sprite.gameObject );
			}
		}

		pageMax = max;

		// With one page or none, no icons are made. pageIconArray then keeps the old, destroyed
		// sprites, which is why ChangeSkill also tests it for null.
		if( pageMax <= 1 )
		{
			return;
		}

		pageIconArray = new UISprite[max];
		// Icons are 50 apart and centred on 0. Example: max=3 puts them at -50, 0 and 50.
		Vector3 pos = new Vector3( ( max - 1 ) * -25, 0 );
		// This loops over skillItems.Length, not max; UpdateSkill always passes that same count.
		for( int i = 0; i < skillItems.Length; i++ )
		{
			pageIconArray[i] = basePage.Clone( pagePosition ).GetComponent<UISprite>();
			pageIconArray[i].transform.localPosition = pos;
			pos.x += 50;
		}
		pageNow = 0;
		pageIconArray[pageNow].spriteName = "formationbutton_on";
	}

	private void ChangeSkill(int index)
	{
		// The index is clamped to 0..pageMax-1, so a flick past either end redraws the arrows and
		// changes no page.
		if( index < 0 )
		{
			index = 0;
		}
		else if( index > pageMax - 1 )
		{
			index = pageMax - 1;
		}

		backButton.gameObject.SetActive( index > 0 );
		nextButton.gameObject.SetActive( index < pageMax - 1 );

		// The view is centred and the icons swapped only when the page really changes and icons
		// exist, so single-skill lists are left alone.
		if( pageNow != index && pageIconArray != null )
		{
			centerOnChild.CenterOn( skillItems[index].obj.transform );
			pageIconArray[pageNow].spriteName = "formationbutton_off";
			pageNow = index;
			pageIconArray[pageNow].spriteName = "formationbutton_on";
		}
	}

    /// <summary>
    /// Six rows of three two-digit cell names; the first digit is the column folder suffix and the
    /// second the row folder under Cells/SideN. Rows 0-2 and 3-5 mirror each other, so a row index
    /// from 0 to 5 spans both sides of the field.
    /// </summary>
    readonly string[][] skillArea = { 
        new string[] {"31", "32", "33"},
        new string[] {"21", "22", "23"},
        new string[] {"11", "12", "13"},
        new string[] {"11", "12", "13"},
        new string[] {"21", "22", "23"},
        new string[] {"31", "32", "33"},
    };
    /// <summary>
    /// Lookup of the grid origin cell by [baseX-1][baseY-1]; each entry is two digits, first a row
    /// index and second a column index into skillArea. Example: baseX=1, baseY=3 gives "22".
    /// </summary>
    readonly string[][] skillOrginoOffset = {
        new string[] {"20", "21", "22"},
        new string[] {"10", "11", "12"},
        new string[] {"00", "01", "02"}
   	};
	private void UpdateSkill()
	{
		List<MasterAbilityData> masterAbilityDatas = new List<MasterAbilityData>();
		try 
		{
			masterAbilityDatas = userMedalData.GetUserAbilities( appData.masterAbilityGroups, appData.masterAbilities );
		} 
		catch (System.Exception e) 
        {
			AppDebug.MasterErrorLog( "MasterAbilityGroupsのデータに問題があります。", e );
		}
		List<long> skillIds = userMedalData.GetSkillIds( masterAbilityDatas );
		parentSkillObj.SetActive( skillIds.Count > 0 );
        parentNoSkillObj.SetActive( skillIds.Count <= 0 );
		
		// Returns early when there are no skills. It also returns when the count equals pageMax,
		// so the list is rebuilt only when the number of skills changes. An equipped-skill change
		// with the same count does not refresh the items here.
		if( skillIds.Count == 0 || skillIds.Count == pageMax )
		{
			return;
		}

		if( skillItems != null )
		{
			foreach( SkillItem skill in skillItems )
			{
				Destroy(  skill.obj );
			}
		}

		// This is cleared before the rebuild so the loop can set it only on the item whose id
		// matches currentSkillId. If no id matches, it stays null and the view is not scrolled.
		selectedSkillData = null;

		skillItems = new SkillItem[skillIds.Count];
		Vector3 pos = Vector3.zero;
		int selectIndex = 0;
		for( int i = 0; i < skillItems.Length; i++ )
		{

			GameObject obj = baseSkill.Clone( scrollView.gameObject );

			long skillId = skillIds[i]; 
			skillItems[i] = new SkillItem( obj, skillId );
			skillItems[i].nameLabel.text = appData.masterSkills[skillId].name;
			skillItems[i].descriptionLabel.text = appData.masterSkills[skillId].description.Replace( "\\n", "\n" );//↑のghdじゃスキル名、説明を組み立て

			//オフセットタイプ:スキルのターゲット基準点
            MasterSkillOffsetData offsetData = appData.masterSkillOffsets[ ( long )appData.masterSkills[skillId].skillOffsetType ];

            skillItems[i].rangeSprite.transform.localPosition = Vector3.zero;//初期化」
			skillItems[i].obj.transform.localPosition = pos;

            int bigX = 0;
            int litleY = 0;
            //オフセットタイプ:原点
            string skillOrgino = skillOrginoOffset[offsetData.baseX - 1][offsetData.baseY - 1];
			UISprite localoritinsprite = obj.gameObject.transform.Find ("Cells/Side0/" + offsetData.baseY + "/" + offsetData.baseX + "0/Sprite").GetComponent<UISprite> ();//大本原点重さから
			UISprite rangeorizinsprite = obj.gameObject.transform.Find ("RangeOriginSprite").GetComponent<UISprite> ();
			rangeorizinsprite.transform.position = new Vector3 (localoritinsprite.transform.position.x,localoritinsprite.transform.position.y,0 );
            string origin_x_str = skillOrgino.Substring(0, 1);//原点: x
            string origin_y_str = skillOrgino.Substring(1, 1);//原点: y

            int sideInt = 0;
			int skillOffsetType = appData.masterSkills[skillId].skillOffsetType;
			switch( appData.masterSkillOffsets[(long)skillOffsetType].type)
            {
                case ConstData.SkillOffsetType.Self:
                    AppDebug.Log("  0:発動者基準  ");

                    for (int y = 0; y < offsetData.offsets.Length; y++)
                    {
                        for (int x = 0; x < offsetData.offsets[y].Length; x++)
                        {
                            if (x == 0)
                            {
                                // The first entry of each offsets row is the row shift; it is
                                // added to the origin's first digit to pick a skillArea row. It
                                // must end up in 0..5 or the indexing throws.
                                bigX = offsetData.offsets[y][x] + int.Parse(origin_x_str);
                            }
                            else
                            {
                                // Every later entry in the row is a column shift added to the
                                // origin's second digit. Example: origin "22" with row {1, 0}
                                // gives skillArea[3][2], which is "13".
                                litleY = offsetData.offsets[y][x] + int.Parse(origin_y_str);
                                string str_x = skillArea[bigX][litleY].Substring(0, 1);
                                string str_y = skillArea[bigX][litleY].Substring(1, 1);

                                // skillArea rows 0-2 are the own side (Side0), rows 3-5 the
                                // enemy's (Side1).
                                if (bigX < 3)
                                {
									sideInt = 0;
                               	}
                                else
                                {
									sideInt = 1;
                                }

                                // The path takes the second digit as the row folder and the first
                                // digit plus "0" as the column node, so "13" becomes
                                // Cells/SideN/3/10/Sprite.
                                UISprite sprite = obj.gameObject.transform.Find("Cells/Side" + sideInt + "/" + str_y + "/" + str_x + "0/Sprite").GetComponent<UISprite>();
                                sprite.spriteName = "skill_area_bg_n";
                            }
                        }
					}

				break;

                case ConstData.SkillOffsetType.Field:
					// When neither the member nor the enemy condition holds, sideInt keeps its
					// start value of 0, so Side0 is painted.
					if (appData.masterSkills [skillId].targetMemberType == ConstData.TargetMemberType.All) {
						sideInt = 0;
					} else if (appData.masterSkills [skillId].targetEnemyType == ConstData.TargetEnemyType.All || appData.masterSkills [skillId].targetEnemyType == ConstData.TargetEnemyType.RandomOne || appData.masterSkills [skillId].targetEnemyType == ConstData.TargetEnemyType.RandomMultiple) {
						sideInt = 1;
                    }
                    //全てを周回
                    for (int x = 1; x < 4; x++)
                    {
                        for (int y = 1; y < 4;y++)
                        {
							UISprite sprite = obj.gameObject.transform.Find ("Cells/Side" + sideInt + "/" + y + "/" + x + "0/Sprite").GetComponent<UISprite> ();
							sprite.spriteName = "skill_area_bg_n";
						}
					}

                break;
                case ConstData.SkillOffsetType.SameNormalAttack://同じ攻撃

                    // The marker goes on the middle cell of Side1. Only Side1 cells are painted
                    // below, whatever the origin row is.
                    UISprite oritinsprite = obj.gameObject.transform.Find("Cells/Side1/2/20/Sprite").GetComponent<UISprite>();
                    UISprite targetsprite = obj.gameObject.transform.Find("TargetSprite").GetComponent<UISprite>();//左真ん中
                    targetsprite.transform.position = new Vector3(oritinsprite.transform.position.x, oritinsprite.transform.position.y, 0);
                    targetsprite.gameObject.SetActive(true);

                    for (int y = 0; y < offsetData.offsets.Length; y++)
                    {
                        for (int x = 0; x < offsetData.offsets[y].Length; x++)
                        {
                            if (x == 0)
                            {
                                bigX = offsetData.offsets[y][x] + int.Parse(origin_x_str);
                            }
                            else
                            {
                                litleY = offsetData.offsets[y][x] + int.Parse(origin_y_str);
                                string str_x = skillArea[bigX][litleY].Substring(0, 1);
                                string str_y = skillArea[bigX][litleY].Substring(1, 1);
                                UISprite sprite = obj.gameObject.transform.Find("Cells/Side1/" + str_y + "/" + str_x + "0/Sprite").GetComponent<UISprite>();
                                sprite.spriteName = "skill_area_bg_n";
                            }
                        }
                    }
                break;
            }

			// 装備しているスキルにする。
			if( userMedalData.currentSkillId == skillId )
			{
				selectedSkillData = skillItems[i];
				SetSkill(skillItems[i],true);
				selectIndex = i;
			}else{
				SetSkill(skillItems[i],false);
			}

			// Each skill page is placed 854 units to the right of the one before, so page i sits
			// at x = 854 * i.
			pos.x += 854;

		}

		// The scroll view is reset before the page icons are built and before the move to the
		// equipped skill. The move is relative, so without the reset it would be added to the old
		// scroll offset.
		scrollView.ResetPosition();
		CreatePage( skillIds.Count );

		if( selectedSkillData != null )
		{
			// The page sits at +x, so the content is moved by the negative of its position to
			// bring it into view.
			scrollView.MoveRelative( -selectedSkillData.obj.transform.localPosition );
			ChangeSkill( selectIndex );
		}
	}

	/// <summary>
	/// 戻るボタンのクリック判定
	/// </summary>
	public void OnClickBack()
	{
		AppMain.GetInstance().ChangePrevScene (true);
	}
	/// <summary>
	/// 能力値獲得ボタンをクリックしたときの処理
	/// </summary>
	public void OnClickAbility()
	{
		if( PlayerPrefs.GetInt("prologueState",-1)  == 9 )
		{
			hand.gameObject.SetActive (false);
			tutorialCircle.SetActive (false);
			meta1.gameObject.SetActive(false);
			
			abilityButton.Disable();
			rankUpButton.Disable();
		}

		abilityWindow.Show( userMedalData.id, null );
	}

	/// <summary>
	/// ランクアップボタンをクリックしたときの処理
	/// </summary>
	public void OnClickRankUp()
	{
		if(  PlayerPrefs.GetInt("prologueState",-1)  == 12 )
		{
			hand.gameObject.SetActive (false);
			tutorialCircle.SetActive (false);
			meta1.gameObject.SetActive(false);

			abilityButton.Disable();
			rankUpButton.Disable();
		}

        WebAPI.UserItem.Get getItems = new WebAPI.UserItem.Get();
        // The rank-up window opens only after the item list request finishes.
        getItems.onFinished = delegate(WebAPI.Base api) {
            rankuUpWindow.Show( userMedalData.id, null );
        };

        WebAPIProcess.GetInstance().Begin( getItems, 0 );
	}
	
	/// <summary>
	/// 次ボタンをクリックしたときの処理
	/// </summary>
	public void OnClickNextPage()
	{
		ChangeSkill( pageNow + 1 );
	}
	
	
	/// <summary>
	/// 戻るボタンをクリックしたときの処理
	/// </summary>
	public void OnClickBackPage()
	{
		ChangeSkill( pageNow - 1 );
	}

	/// <summary>
	/// OKボタンをクリックしたとき
	/// </summary>
	public void OnClickOK()
	{
		AppMain.GetInstance().ChangePrevScene (true);
	}

	/// <summary>
	/// スキルの設定
	/// </summary>
	/// <param name="obj">GameObject.</param>
	public void OnClickSetSkill( GameObject obj)
	{
		if( selectedSkillData != null )
		{
			SetSkill( selectedSkillData, false );
		}
		
		// The item is looked up by its root object. selectedSkillData is null if obj matches none.
		selectedSkillData = System.Array.Find(skillItems, (SkillItem skill) => 
		{
			return skill.obj == obj; 
		} );
		
		SetSkill( selectedSkillData, true );

		// クライアントでの処理。
		userMedalData.currentSkillId = selectedSkillData.skillId;
		
		// スキル設定用API
		WebAPI.Users.Medals.SetSkill.Post postMedalSkill = new WebAPI.Users.Medals.SetSkill.Post();
		postMedalSkill.medalId = userMedalData.id;
		postMedalSkill.skillId = selectedSkillData.skillId;
		postMedalSkill.onFinished = delegate(WebAPI.Base api) {
			UpdateStatus();
        };
        
        WebAPIProcess.GetInstance().Begin( postMedalSkill, 0 );
	}

	private void SetSkill( SkillItem skill, bool equipment )
	{
		skill.battleButton.gameObject.SetActive( !equipment && isMyMedal );
		skill.EquipmentSprite.gameObject.SetActive( equipment );
	}
	/// <summary>
	/// 表示したいメダルをセットする
	/// </summary>
	/// <param name="medal"></param>
	static public void SetMedal( UserMedalData medal )
	{
		AppData.GetInstance().selectDetailMedal = medal;
	}

	public void OnClickAnime()
	{
	}

	public bool ChangeTab( TabData tabSprite )
	{
		if( tabSprite == null || tabSprite == selectTab )
		{
			return false;
		}

		if( selectTab != null )
		{
			// The tab that was active has its depth lowered by the 2 it gained when it was chosen,
			// so the depths stay balanced.
			selectTab.back.depth -= 2;
			selectTab.Disable();
		}
		
		selectTab = tabSprite;
		
		selectTab.back.depth += 2;
		selectTab.Enable();

		return true;
	}

	public void OnClickTabStatus()
	{
		if( ChangeTab( statusTab ) )
		{
			skillViewRoot.SetActive( false );
			statusObj.SetActive( true );
		}
	}
	public void OnClickTabSkill()
	{
		if( ChangeTab( skillTab ) )
		{
			skillViewRoot.SetActive( true );
			statusObj.SetActive( false );
		}
	}

	private void OnEnable()
	{
		AppMain app = AppMain.GetInstance ();
		MyMenu.GetInstance().Show();
		// The first enable comes before Start, which reads the medal and draws the screen.
		if( userMedalData == null )
		{
			app.AddEscape (OnClickBack);
			return;
		}
		// The medal is fetched again by id each time the screen is enabled, so it picks up changes
		// made on other screens. A medal not in userMedals (a friend's or a new one) keeps its data.
		long currnetID = userMedalData.id; 
		if( appData.userMedals.ContainsKey( currnetID ) ) userMedalData = appData.userMedals[currnetID];

		UpdateSkill();
		UpdateStatus();
		UpdateStatus2();
		UpdateButtons();
		
		menuMedal.SetUserMedal( userMedalData );
		rankSprite.SetRank( userMedalData.rarity );
		
		rankUpNotice.gameObject.SetActive( userMedalData.isEnabledRankUp );
		
		// The escape handler added here is removed in OnDisable, so they stay paired.
		app.AddEscape (OnClickBack);
	}
		
	private void OnDisable()
	{
		MyMenu.GetInstance().Hide();
		AppMain app = AppMain.GetInstance ();
		app.RemoveEscape (OnClickBack);
	}

	private void buttonDisable()
	{
		abilityButton.gameObject.SetActive(false);
		rankUpButton.gameObject.SetActive(false);
	}
}
