/*
 * Builds and drives a scrollable ability-tree window for one user medal, and walks a scripted
 * prologue through it. Show rebuilds the tree from master data: CreateCategory makes one
 * collapsible row per ability group, CreateAbility makes each row's entries, and
 * UpdateCategory/UpdateAbility paint learned, learnable and locked states. Reposition lays the
 * rows out vertically after any open or close. Clicking an entry opens a confirm window and
 * previews its skill area; OnClickConfirmOk posts the learn request and may also post an equip
 * request. While the PlayerPrefs key "prologueState" is 9 or 10, the handlers chain through
 * QuestSelect1's click listener, each handler swapping in the next one.
 */
using System;
using System.Collections.Generic;
using Ionic.Zlib;
using UnityEngine;

public class AbilityWindow : MonoBehaviour
{
	/// <summary>
	/// Its local position is copied onto every object in tweenObjArray each frame by Update.
	/// </summary>
	public TweenPosition tweenPosition;
	public GameObject[] tweenObjArray;

	public GameObject tutorialCircle;
	public GameObject handPosition;
	public UITexture hand;
	public UIPanel tutorialPanel;

	public GameObject meta1;

	public CommonButton buttonOk;
	public CommonButton confirmNoButton;
	public CommonButton confirmYesButton;

	AppData appData;
	UserMedalData userMedal;

	public GameObject baseCategory;
	public GameObject baseAbility;

	public CommonWindow mainWindow;
	public CommonWindow confirmWindow;
	public CommonWindow setSkillWindow;

	public UILabel apLabel;
	public GameObject prefabStatusView;
	public GameObject statusViewPosition;

	/// <summary>
	/// Rebuilt on every Show. Each entry's position matches the numeric name of its children
	/// container, which OnClickAbility relies on.
	/// </summary>
	private List<Category> categoryList = new List<Category>();
	/// <summary>
	/// Created once in Awake with two add rows. UpdateStatus fills row 0 with the UNITE values and
	/// row 1 with the ability values.
	/// </summary>
	private StatusView statusView;
	public UIScrollView scrollView;

	/// <summary>
	/// Set by OnClickAbility only when the clicked ability can be learned, and read by the confirm
	/// and set-skill handlers.
	/// </summary>
	public Ability selectAbility;
	public UILabel confirmMessage;
	public UILabel confirmDescription;

	public UILabel setSkillMessage;
	public UILabel setSkillDescription;

	public GameObject baseSkill;
	/// <summary>
	/// The single skill preview now shown. UpdateSkill destroys its object before building a new
	/// one.
	/// </summary>
	private SkillItem skillItem;
	public UserMedalData userMedalData;
	public UIScrollView skillScrollView;

	/// <summary>
	/// Indexed as skillArea[row][column], with rows 0..5 and columns 0..2. UpdateSkill puts each
	/// entry's first character, followed by "0", in the last cell-path segment, and its second
	/// character in the middle segment.
	/// </summary>
	string[][] skillArea =
	{
		new string[]{ "31", "32", "33" },
		new string[]{ "21", "22", "23" },
		new string[]{ "11", "12", "13" },
		new string[]{ "11", "12", "13" },
		new string[]{ "21", "22", "23" },
		new string[]{ "31", "32", "33" }
	};

	/// <summary>
	/// Indexed by [baseX - 1][baseY - 1], so both base values must be 1..3. The two digits of the
	/// chosen entry are added to the row and column offsets in UpdateSkill.
	/// </summary>
	string[][] skillOrginoOffset =
	{
		new string[]{ "20", "21", "22" },
		new string[]{ "10", "11", "12" },
		new string[]{ "00", "01", "02" }
	};

	void Update()
	{
		// Makes every object in tweenObjArray follow the animated tweenPosition transform, so one
		// tween moves them all.
		foreach (GameObject go in tweenObjArray)
		{
			go.transform.localPosition = tweenPosition.transform.localPosition;
		}
	}

	void Awake()
	{
		appData = AppData.GetInstance();
		statusView = prefabStatusView.Clone<StatusView>(statusViewPosition);
		// Two add rows, matching the indices 0 and 1 used in UpdateStatus.
		statusView.Init(2);
		statusView.SetTotalName("総合");
		statusView.SetAddName(0, "UNITE");
		statusView.SetAddName(1, "アビリティ");
		statusView.SetDepth(4, 20);
	}

	public void Show(long userMedalId, CommonWindow parentWindow)
	{
		// When the medal id is not found, nothing is rebuilt or shown. The prologue block below
		// still runs.
		if (appData.userMedals.TryGetValue(userMedalId, out userMedal))
		{
			// Registers the escape handler. OnClickOk removes it again.
			AppMain.GetInstance().AddEscape(OnClickOk);
			gameObject.SetActive(true);
			UpdateStatus();
			// Destroys every object from the previous Show before rebuilding, so the window can be
			// reopened for another medal without piling up rows.
			foreach (Category c in categoryList)
			{
				foreach (Ability a in c.abilityList)
				{
					Destroy(a.obj);
				}
				c.abilityList.Clear();
				Destroy(c.obj);
			}
			categoryList.Clear();
			CreateCategory();
			Reposition();
			mainWindow.Show(parentWindow);
			//mainWindow.panel.sortingOrder < scrollView.panel.sortingOrder なのでmainWindowを表示したあとにした方がいい
			scrollView.panel.sortingOrder = mainWindow.panel.sortingOrder + 10;
			scrollView.panel.depth = scrollView.panel.sortingOrder;
			// Scrolls back to the top after the rebuild.
			scrollView.verticalScrollBar.value = 0f;
			scrollView.UpdatePosition();
		}

		// Prologue step: overlays the guide prefab and disables the OK button. LvUpDescription
		// enables that button again later in the flow.
		if (PlayerPrefs.GetInt("prologueState", -1) == 9)
		{
			tutorialPanel.gameObject.SetActive(true);

			meta1 = Instantiate(AppMain.GetInstance().ResourceLoad("Prefabs/Prologue/QuestSelect1"));
			meta1.transform.parent = tutorialPanel.gameObject.transform;
			meta1.transform.SetScale(1, 1, 1);
			meta1.gameObject.transform.SetPosY(-350);

			buttonOk = transform.Find("MainWindow/Background/Under/ButtonOK").GetComponent<CommonButton>();
			buttonOk.Disable();

			UILabel text;
			text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
			text.text = "アビリティツリーが出てきたわ。\n\nAPを使ってアビリティ「連撃」を獲得しましょう！";
			text.gameObject.transform.SetPosY(-30);
		}
	}

	//--------------------------------------------------------
	// ステータスを更新
	//--------------------------------------------------------
	void UpdateStatus()
	{
		// Shows the remaining ability points; the same label is refreshed after each learn
		// request.
		apLabel.text = string.Format("残りAP:    {0}", userMedal.abilityPoint);
		statusView.SetTotalMedal(userMedal);
		statusView.SetAddMedalUnite(0, userMedal);
		statusView.SetAddMedalAability(1, userMedal);
	}

	//--------------------------------------------------------
	// カテゴリを生成
	//--------------------------------------------------------
	void CreateCategory()
	{
		MasterMedalData masterMedal = userMedal.masterMedal;
		if (masterMedal.abilityGroups != null)
		{
			// Only ranks below the medal's rarity are built. For example, rarity 3 with 5 ability
			// groups builds ranks 0, 1 and 2.
			int length = Math.Min(userMedal.rarity,  masterMedal.abilityGroups.Length);
			for (var rank = 0; rank < length; rank++)
			{
				Category parentCategory = null;
				for (var groupIndex = 0; groupIndex < masterMedal.abilityGroups[rank].Length; groupIndex++)
				{
					Category category = new Category();
					category.obj = baseCategory.Clone(scrollView.gameObject);
					// During prologue state 9, only the category at rank 0, group 2 stays
					// clickable, so the player can open only that row.
					if(PlayerPrefs.GetInt("prologueState", -1) == 9)
					{
						if(rank == 0 && groupIndex == 2)
						{
							category.obj.GetComponent<BoxCollider>().enabled = true;
						}else
						{
							category.obj.GetComponent<BoxCollider>().enabled = false;
						}
					}

					// The prologue code looks this object up by the name "Group_0_2".
					category.obj.name = string.Format("Group_{0}_{1}", rank, groupIndex);
					category.obj.SetActive(true);
					// The container is named after the index this category will take in
					// categoryList. Child abilities are parented under it, so OnClickAbility can
					// parse the parent's name back into a list index.
					category.children = new GameObject(categoryList.Count.ToString());
					category.children.transform.parent = scrollView.transform;
					category.children.transform.localPosition = Vector3.zero;
					category.children.transform.localRotation = Quaternion.identity;
					// A Y scale of 0 flattens the collapsed container. The tween below grows it
					// back to full size when the row opens.
					category.children.transform.localScale = new Vector3(1, 0, 1);
					category.tweenScale = category.children.AddComponent<TweenScale>();
					category.tweenScale.duration = 0.25f;
					category.tweenScale.from = category.children.transform.localScale;
					category.tweenScale.to = Vector3.one;
					category.tweenScale.style = UITweener.Style.Once;
					// When the opening animation ends, the layout is recomputed once more.
					category.tweenScale.onFinished.Add(new EventDelegate(Reposition));
					category.isOpen = false;

					category.background = category.obj.transform.Find("Background").GetComponent<UISprite>();
					category.gaugeSprite = category.obj.transform.Find("Gauge").GetComponent<UISprite>();
					category.plusSprite = category.obj.transform.Find("Plus").GetComponent<UISprite>();
					category.textLabel = category.obj.transform.Find("Text").GetComponent<UILabel>();
					category.percentLabel = category.obj.transform.Find("Percent").GetComponent<UILabel>();

					category.abilityGroup = appData.masterAbilityGroups[masterMedal.abilityGroups[rank][groupIndex]];
					category.textLabel.text = category.abilityGroup.name;

					// Within one rank, each group's parentCategory field points at the group
					// created after it. The last group in a rank keeps null, and the chain
					// restarts for each rank.
					if (parentCategory != null)
					{
						parentCategory.parentCategory = category;
					}

					parentCategory = category;

					CreateAbility(category, rank, groupIndex);
					categoryList.Add(category);
					UpdateCategory(category);
				}
			}
		}
	}

	void UpdateCategory(Category category)
	{
		int learningCount = 0;
		float rate = 0;
		// Refreshes abilities in order, up to and including the first unlearned one. Entries after
		// it are not refreshed by this call, which is enough because only the entry after a newly
		// learned one changes state.
		foreach (Ability a in category.abilityList)
		{
			UpdateAbility(a);
			if (!userMedal.IsLearnedAbility(a.rank, a.groupIndex, a.index))
			{
				break;
			}
			learningCount++;
		}
		// The gauge counts only the unbroken run of learned abilities from the start. For example,
		// 4 abilities with the first two learned give 2/4, shown as 50%.
		rate = learningCount/(float)category.abilityList.Count;
		category.gaugeSprite.fillAmount = rate;
		category.percentLabel.text = string.Format("{0}%", (int)(rate * 100));
	}

	//--------------------------------------------------------
	// アビリティを生成
	//--------------------------------------------------------
	void CreateAbility(Category category, int rank, int groupIndex)
	{
		for(var i = 0; i < category.abilityGroup.masterAbilityIds.Count; i++)
		{
			Ability ability = new Ability();
			ability.abilityData = appData.masterAbilities[category.abilityGroup.masterAbilityIds[i]];
			ability.obj = baseAbility.Clone(scrollView.gameObject);
			// The name is the ability's index in abilityList. OnClickAbility parses it back to
			// find the entry.
			ability.obj.name = i.ToString();
			// Re-parented under the category's container, so opening and closing the row shows and
			// hides the abilities with it.
			ability.obj.transform.parent = category.children.transform;
			ability.obj.transform.localScale = Vector3.one;
			ability.background = ability.obj.transform.Find("Background").GetComponent<UISprite>();
			ability.cost = ability.obj.transform.Find("Cost").GetComponent<UISprite>();
			ability.costLabel = ability.cost.transform.Find("Label").GetComponent<UILabel>();
			ability.acquisition = ability.obj.transform.Find("Acquisition").GetComponent<UISprite>();
			ability.textLabel = ability.obj.transform.Find("Text").GetComponent<UILabel>();
			ability.category = category;
			ability.index = i;
			ability.groupIndex = groupIndex;
			ability.rank = rank;
			ability.textLabel.text = ability.abilityData.name;
			ability.costLabel.text = string.Format("{0}", ability.abilityData.consumePoint);
			category.abilityList.Add(ability);

			UpdateAbility(ability);
 		}
	}

	//--------------------------------------------------------
	// アビリティを更新
	//--------------------------------------------------------
	void UpdateAbility(Ability ability)
	{
		// Learned: shows the acquired mark, hides the cost, and disables the collider so it cannot
		// be clicked again.
		if (userMedal.IsLearnedAbility(ability.rank, ability.groupIndex, ability.index))
		{
			ability.canLearning = false;
			ability.background.color = Color.white;
			ability.acquisition.gameObject.SetActive(true);
			ability.cost.gameObject.SetActive(false);
			ability.obj.GetComponent<Collider>().enabled = false;
			ability.background.spriteName = "abirity_list_bg_c";
		}
		else
		{
			// Abilities in a group must be learned in order. Index 0 is always learnable; any
			// later one needs the entry just before it learned.
			ability.canLearning = ability.index > 0 ? userMedal.IsLearnedAbility(ability.rank, ability.groupIndex, ability.index - 1) : true;
			if (ability.canLearning)
			{
				ability.background.color = Color.white;
				ability.acquisition.gameObject.SetActive(false);
				ability.cost.gameObject.SetActive(true);
				ability.background.spriteName = "abirity_list_bg_b";
			}
			else
			{
				// Locked entries are grayed out, and the collider below is disabled.
				ability.background.color = Color.gray;
				ability.acquisition.gameObject.SetActive(false);
				ability.cost.gameObject.SetActive(true);
				ability.background.spriteName = "abirity_list_bg_b";
			}
			ability.obj.GetComponent<Collider>().enabled = ability.canLearning;
		}
	}

	private void UpdateSkill(Ability ability)
	{
		// Non-skill abilities have no preview, so any existing preview children are cleared
		// instead.
		if (ability.abilityData.type != ConstData.AbilityType.Skill) {
			foreach (Transform t in skillScrollView.transform)
			{
				AppDebug.Log(t.name);
				Destroy(t.gameObject);
			}
			return;
		}
		if(skillItem != null)
		{
			Destroy(skillItem.obj);
		}

		Vector3 newPosition = Vector3.zero;
		int i = 0;
		int iTemp = 0;

		GameObject itemObj = baseSkill.Clone(skillScrollView.gameObject);
		// For skill-type abilities, the master ability's value is the master skill id.
		long masterSkillId = appData.masterAbilities[ability.abilityData.id].value;
		skillItem = new SkillItem(itemObj, masterSkillId);

		skillItem.nameLabel.text = appData.masterSkills[masterSkillId].name;
		skillItem.descriptionLabel.text = appData.masterSkills[masterSkillId].description.Replace ("\\n", "\n");

		MasterSkillOffsetData masterSkillOffsetData = appData.masterSkillOffsets[appData.masterSkills[masterSkillId].skillOffsetType];
		skillItem.rangeSprite.transform.localPosition = Vector3.zero;
		skillItem.obj.transform.localPosition = newPosition;

		i = 0;
		iTemp = 0;
		// The origin entry's first digit is later added to row offsets, and its second digit to
		// column offsets.
		string skillOrginStr = skillOrginoOffset [masterSkillOffsetData.baseX - 1] [masterSkillOffsetData.baseY - 1];

		// Places the range-origin marker over the base cell on Side0, using a path built from
		// baseY and baseX.
		UISprite originCell = itemObj.gameObject.transform.Find ("Cells/Side0/" + masterSkillOffsetData.baseY + "/" + masterSkillOffsetData.baseX + "0/Sprite").GetComponent<UISprite> ();
		UISprite skillRangeOrginSprite = itemObj.gameObject.transform.Find ("RangeOriginSprite").GetComponent<UISprite> ();
		skillRangeOrginSprite.transform.position = new Vector3 (originCell.transform.position.x, originCell.transform.position.y, 0);


		string orginStr1 = skillOrginStr.Substring (0, 1);
		string orginStr2 = skillOrginStr.Substring (1, 1);
		int currentSide = 0;

		int skillOffsetType = appData.masterSkills[masterSkillId].skillOffsetType;
		// The offset type picks how cells are marked: relative to the caster, a whole field side,
		// or the normal-attack target.
		switch(appData.masterSkillOffsets[skillOffsetType].type)
		{
		case ConstData.SkillOffsetType.Self:
			{
				//自分（発動者）
				AppDebug.Log("  0:発動者基準  ");
				//攻撃
				for(int skillArrIndex = 0; skillArrIndex < masterSkillOffsetData.offsets.Length; skillArrIndex++)
				{
					// In each offsets row, element 0 is a row offset and the rest are column
					// offsets into skillArea. For example, origin "20" with the row {1, 0, 1}
					// gives i = 3, then columns 0 and 1 read "11" and "12", marking
					// Cells/Side1/1/10 and Cells/Side1/2/10.
					for(int attackArrIndex = 0; attackArrIndex < masterSkillOffsetData.offsets[skillArrIndex].Length; attackArrIndex++)
					{
						if(attackArrIndex == 0)
						{
							i = masterSkillOffsetData.offsets [skillArrIndex] [attackArrIndex] + int.Parse(orginStr1);
						}else
						{
							iTemp = masterSkillOffsetData.offsets [skillArrIndex] [attackArrIndex] + int.Parse(orginStr2);
							// i must stay within 0..5 and iTemp within 0..2, or the table lookup
							// throws.
							string fStr = skillArea [i] [iTemp].Substring (0, 1);
							string sStr = skillArea [i] [iTemp].Substring (1, 1);

							// Rows at 3 or beyond are drawn on Side1 and earlier rows on Side0.
							// i already includes the origin row offset.
							if(i < 3)
							{
								currentSide = 0;
							}else{
								currentSide = 1;
							}
							UISprite skillCell = itemObj.gameObject.transform.Find ("Cells/Side" + currentSide + "/" + sStr + "/" + fStr + "0/Sprite").GetComponent<UISprite> ();
							skillCell.spriteName = "skill_area_bg_n";
						}
					}
				}
			}
			break;
		case ConstData.SkillOffsetType.Field:
			{
				AppDebug.Log("  1:フィールド基準 ");
				// If no target type matches, currentSide keeps its starting value of 0.
				if(appData.masterSkills[masterSkillId].targetMemberType == ConstData.TargetMemberType.All)
				{
					currentSide = 0;
				}
				else if(appData.masterSkills[masterSkillId].targetEnemyType == ConstData.TargetEnemyType.All ||
					appData.masterSkills[masterSkillId].targetEnemyType == ConstData.TargetEnemyType.RandomOne ||
					appData.masterSkills[masterSkillId].targetEnemyType == ConstData.TargetEnemyType.RandomMultiple)
				{
					currentSide = 1;
				}

				// Marks all nine cells (three by three) on the chosen side.
				for(int zCell = 1; zCell < 4; zCell++)
				{
					for(int xCell= 1; xCell < 4; xCell++)
					{
						UISprite skillCell = itemObj.gameObject.transform.Find ("Cells/Side" + currentSide + "/" + xCell + "/" + zCell + "0/Sprite").GetComponent<UISprite> ();
						skillCell.spriteName = "skill_area_bg_n";
					}
				}
			}
			break;
		case ConstData.SkillOffsetType.SameNormalAttack:
			AppDebug.Log("  2:通常攻撃と同じ ");

			// The target marker is always placed at the fixed cell Cells/Side1/2/20.
			UISprite attackCell = itemObj.gameObject.transform.Find ("Cells/Side1/2/20/Sprite").GetComponent<UISprite> ();
			UISprite targetSprite = itemObj.gameObject.transform.Find ("TargetSprite").GetComponent<UISprite> ();
			targetSprite.transform.position = new Vector3 (attackCell.transform.position.x, attackCell.transform.position.y, 0);
			targetSprite.gameObject.SetActive (true);

			//攻撃
			for(int skillArrIndex = 0; skillArrIndex < masterSkillOffsetData.offsets.Length; skillArrIndex++)
			{
				for(int attackArrIndex = 0; attackArrIndex < masterSkillOffsetData.offsets[skillArrIndex].Length; attackArrIndex++)
				{
					if(attackArrIndex == 0)
					{
						i = masterSkillOffsetData.offsets [skillArrIndex] [attackArrIndex] + int.Parse(orginStr1);
					}else
					{
						iTemp = masterSkillOffsetData.offsets [skillArrIndex] [attackArrIndex] + int.Parse(orginStr2);
						string fStr = skillArea [i] [iTemp].Substring (0, 1);
						string sStr = skillArea [i] [iTemp].Substring (1, 1);

						// Unlike the Self case, cells are always drawn on Side1, whatever the row.
						UISprite skillCell = itemObj.gameObject.transform.Find ("Cells/Side1/" + sStr + "/" + fStr + "0/Sprite").GetComponent<UISprite> ();
						skillCell.spriteName = "skill_area_bg_n";
					}
				}
			}
			break;
		}

	}

	//--------------------------------------------------------
	// アビリティを再配置
	//--------------------------------------------------------
	private void Reposition()
	{
		var currentWidth = 0;
		foreach (Category row in categoryList)
		{
			// Entries are spaced 90 units apart, going downward, under each category row.
			var abilityWidth = -90;
			row.children.transform.SetPosY(currentWidth);
			row.obj.SetActive(true);
			row.obj.transform.SetPosY(currentWidth);
			row.children.SetActive(row.isOpen);
			if (row.isOpen)
			{
				foreach (Ability p in row.abilityList)
				{
					p.obj.transform.SetPosY(abilityWidth);
					abilityWidth -= 90;
				}
			}
			// Each row moves the next one down by 90, plus 90 for each entry of an open row. For
			// example, an open row with 3 entries puts them at -90, -180 and -270, and the next
			// row at -360.
			currentWidth += abilityWidth;
		}
		scrollView.UpdatePosition();
		// When the content no longer needs vertical scrolling, the view snaps back to its start.
		if (!scrollView.shouldMoveVertically)
		{
			scrollView.ResetPosition();
		}
	}

	public void OnClickOk()
	{
		AppMain.GetInstance().RemoveEscape(OnClickOk);
		mainWindow.Hide();

		// Prologue state 10, which is set after the ability is learned: points at the
		// equipped-skill area, then hands the next click to BackToQuest.
		if(PlayerPrefs.GetInt("prologueState", -1) == 10)
		{
			tutorialCircle.gameObject.transform.SetPosY(-110f);
			handPosition.gameObject.SetActive(false);

			if(meta1 != null)
			{
				UILabel text;
				text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
				text.text = "装備中のスキルはここに表示されているわ。\n新しいスキルを獲得したら、ここで装備を変更することができるのよ。";
				text.gameObject.transform.SetPosY(-30);

				UISprite waitIcon = meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
				waitIcon.gameObject.SetActive(true);

				UITexture handPosition = meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
				handPosition.gameObject.SetActive(true);

				QuestSelect1.GetInstance().eventListener.onClick = BackToQuest;
			}
		}
	}

	public void BackToQuest(GameObject obj)
	{
		// Clears the listener, so the guide text here is the last step of this chain.
		QuestSelect1.GetInstance().eventListener.onClick = null;
		UILabel text;
		text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		text.text = "さぁ、クエストに戻りましょう。";
		text.gameObject.transform.SetPosY(-50);

		UISprite waitIcon = meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
		waitIcon.gameObject.SetActive(false);

		UITexture handPosition = meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
		handPosition.gameObject.SetActive(false);

		this.handPosition.gameObject.transform.SetPosX(-300);
		this.handPosition.gameObject.transform.SetPosY(-470);
		this.handPosition.gameObject.SetActive(true);

		tutorialCircle.gameObject.transform.SetPosY(-480);
		tutorialCircle.gameObject.transform.SetPosX(-275);
	}

	public void CurrentAPDesction(GameObject obj)
	{
		// Second prologue step: it is reached from OnClickCategory and passes the next click to
		// GetSkillTap.
		QuestSelect1.GetInstance().eventListener.onClick = null;

		this.tutorialCircle.transform.SetPosX(10);
		this.tutorialCircle.transform.SetPosY(230);

		UILabel text;
		text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		text.text = "現在の所持APはここに書いてあるわ。\nLVが上がる枚に１ポイント貰えるわ。";
		QuestSelect1.GetInstance().eventListener.onClick = GetSkillTap;
	}

	public void GetSkillTap(GameObject obj)
	{
		QuestSelect1.GetInstance().eventListener.onClick = null;
		this.tutorialCircle.transform.SetPosX(0);
		this.tutorialCircle.transform.SetPosY(-120);

		UILabel text;
		text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		text.text = "さぁ、タップして獲得しましょう！";

		this.handPosition.gameObject.transform.SetPosY(-90);
		hand.gameObject.SetActive(true);

		UISprite waitIcon = meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
		waitIcon.gameObject.SetActive(false);

		UITexture handPosition = meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
		handPosition.gameObject.SetActive(false);

		// Enables the first ability under category container "2", which is the only entry the
		// player can then tap. OnClickCategory disabled it.
		transform.Find("MainWindow/Background/AbilityList/ScrollView/2/0").GetComponent<BoxCollider>().enabled = true;
	}

	public void OnClickCategory(GameObject obj)
	{
		// First prologue step: the opened category is made unclickable, and the guide chain starts
		// with CurrentAPDesction.
		if(PlayerPrefs.GetInt("prologueState", -1) == 9)
		{
			hand.gameObject.SetActive(false);
			this.tutorialCircle.transform.SetPosX(160);
			this.tutorialCircle.transform.SetPosY(-120);

			UILabel text;
			text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
			text.text = "連撃はAPを１消費して獲得できるわ。";
			text.gameObject.transform.SetPosY(-30);

			this.transform.Find("MainWindow/Background/AbilityList/ScrollView/2/0").GetComponent<BoxCollider>().enabled = false;
			UISprite waitIcon = meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
			waitIcon.gameObject.SetActive(true);

			UITexture handPosition = meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
			handPosition.gameObject.SetActive(true);

			QuestSelect1.GetInstance().eventListener.onClick = CurrentAPDesction;
			this.transform.Find("MainWindow/Background/AbilityList/ScrollView/Group_0_2").GetComponent<BoxCollider>().enabled = false;
		}
		// Only category header objects match. A click on anything else does nothing beyond the
		// prologue code above.
		Category category = categoryList.Find(c => c.obj == obj);
		if (category != null)
		{
			foreach (Category c in categoryList)
			{
				// Accordion behaviour: the clicked row toggles and every other row closes.
				c.isOpen = c.obj == category.obj ? !c.isOpen : false;
				c.plusSprite.spriteName = c.isOpen ? "btn_abirity_close" : "btn_abirity_open";
			}
			if (category.isOpen)
			{
				// Restarts the grow animation from the flattened scale on every open.
				category.tweenScale.ResetToBeginning();
				category.tweenScale.PlayForward();
			}
			// Runs at once so the layout changes without waiting for the tween. The tween's finish
			// handler runs it again.
			Reposition();
		}
	}

	public void OnClickAbility(GameObject obj)
	{
		userMedalData = appData.selectDetailMedal;
		if(PlayerPrefs.GetInt("prologueState", -1) == 9)
		{
			this.tutorialCircle.gameObject.transform.SetPosX(150);
			this.tutorialCircle.gameObject.transform.SetPosY(-220);
			this.handPosition.gameObject.transform.SetPosX(150);
			this.handPosition.gameObject.transform.SetPosY(-200);

			this.meta1.gameObject.SetActive(false);

			// During the prologue, the confirm window's No button is marked disabled.
			this.transform.Find("ConfirmWindow/Background/NoButton").GetComponent<CommonButton>().isDisable = true;
		}

		// Relies on the names given in CreateCategory and CreateAbility: the parent's name is the
		// category index and the object's name is the ability index.
		int pH = int.Parse (obj.transform.parent.name);
		Category categoryObj = categoryList [pH];

		int cH = int.Parse (obj.transform.name);
		Ability ability = categoryObj.abilityList [cH];

		// The skill preview refreshes for any clicked entry, before the learnable check.
		UpdateSkill (ability);

		if (ability != null && ability.canLearning)
		{
			selectAbility = ability;
			confirmMessage.text = string.Format("【[B2FF7C]{0}[-]】\nを獲得しますか？", ability.abilityData.name);
			confirmDescription.text = ability.abilityData.description.Replace ("\\n", "\n");
			if (ability.abilityData.type != ConstData.AbilityType.Skill) {
				confirmMessage.transform.transform.SetPosY (50);
			} else {
				confirmMessage.transform.transform.SetPosY (140);
			}
			AppMain.GetInstance().AddEscape(OnClickConfirmCancel);

			// With too few points, the Yes button is hidden and No is centred. Both confirm
			// handlers restore this layout.
			if(userMedal.abilityPoint < ability.abilityData.consumePoint)
			{
				confirmYesButton.gameObject.SetActive(false);
				confirmNoButton.gameObject.transform.SetPosX(0);
			}
			confirmWindow.Show(mainWindow);
		}
	}

	public void OnClickConfirmOk()
	{
		if (selectAbility != null)
		{
			// When a skill is already equipped, the set-skill window is shown so the player can
			// choose to switch to the new skill.
			if(selectAbility.abilityData.type == ConstData.AbilityType.Skill && userMedal.currentSkillId != 0)
			{
				setSkillMessage.text = string.Format("【[B2FF7C]{0}[-]】\nをバトルで使いますか？", selectAbility.abilityData.name);
				setSkillDescription.text = selectAbility.abilityData.description.Replace ("\\n", "\n");
				setSkillWindow.Show(mainWindow);
			}

			var api = new WebAPI.Users.Medals.LearnAbility.Post();
			api.medalId = userMedal.id;
			api.rank = selectAbility.rank;
			api.groupIndex = selectAbility.groupIndex;
			// The index is split into a 32-bit word and a bit. For example, index 37 gives bit 1u
			// << 5 = 32 in word 37 >> 5 = 1.
			api.learnedBit = 1u << (selectAbility.index & 31);
			api.abilityIndex = (selectAbility.index >> 5);

			// The display is refreshed once before the request starts, and again in onFinished.
			UpdateStatus();
			UpdateCategory(selectAbility.category);
			Reposition();

			api.onFinished = delegate(WebAPI.Base obj)
			{
				SoundManager.GetInstance().PlaySE("050_se_medal_avility");
				UpdateStatus();
				UpdateCategory(selectAbility.category);
				Reposition();
				if(PlayerPrefs.GetInt("prologueState", -1) == 9)
				{
					// Moves the prologue to state 10, which OnClickOk checks, and saves it to
					// disk.
					PlayerPrefs.SetInt("prologueState", 10);
					PlayerPrefs.Save();
					this.handPosition.gameObject.SetActive(false);
					tutorialCircle.gameObject.transform.SetPosX(0);
					tutorialCircle.gameObject.transform.SetPosY(-130);
					UILabel text;
					text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
					text.text = "無事獲得できたみたいね！\n\nこれでバトルでスキル「連撃」が使えるわ！";
					text.gameObject.transform.SetPosY(-30);

					UISprite waitIcon = meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
					waitIcon.gameObject.SetActive(true);

					UITexture handPosition = meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
					handPosition.gameObject.SetActive(true);

					// The next click continues the prologue in LvUpDescription.
					QuestSelect1.GetInstance().eventListener.onClick = LvUpDescription;
					this.meta1.gameObject.transform.SetPosY(450);
					meta1.gameObject.SetActive(true);
				}
			};
			WebAPIProcess.GetInstance().Begin(api);

			// With no skill equipped, a newly learned skill is equipped at once without asking; a
			// second request stores this on the server.
			if (userMedal.currentSkillId == 0 && selectAbility.abilityData.type == ConstData.AbilityType.Skill)
			{
				userMedal.currentSkillId = selectAbility.abilityData.value;
				var api2 = new WebAPI.Users.Medals.SetSkill.Post();
				api2.medalId = userMedal.id;
				api2.skillId = userMedal.currentSkillId;
				api2.onFinished = (WebAPI.Base obj) => {
					setSkillWindow.Hide();

				};
				WebAPIProcess.GetInstance().Begin(api2);
			}
		}
		else
		{
			// Reached when confirm fires with no selection. The only action is sending an error
			// report whose JSON has selectAbility set to null.
			var api = new WebAPI.Error.Post();
			api.errorMessage = LitJson.JsonMapper.ToJson(new Dictionary<string,object>() {
				{ "selectAbility", null },
			});
			WebAPIProcess.GetInstance().Begin(api);
		}
		// Always undoes what OnClickAbility set up: the escape handler, the hidden Yes button, and
		// the centred No button.
		AppMain.GetInstance().RemoveEscape(OnClickConfirmCancel);
		confirmWindow.Hide();
		confirmYesButton.gameObject.SetActive (true);
		confirmNoButton.gameObject.transform.SetPosX (-150);
	}

	public void LvUpDescription(GameObject obj)
	{
		QuestSelect1.GetInstance().eventListener.onClick = null;

		this.tutorialCircle.gameObject.transform.SetPosY(-470);
		this.handPosition.gameObject.transform.SetPosX(-20);
		this.handPosition.gameObject.transform.SetPosY(-470);
		// Keeps the hand's X and Y rotation and sets its Z rotation to 110 degrees.
		this.handPosition.gameObject.transform.localRotation = Quaternion.Euler (this.handPosition.gameObject.transform.localEulerAngles.x, this.handPosition.gameObject.transform.localEulerAngles.y, 110f);
		this.handPosition.gameObject.SetActive(true);

		UILabel text;
		text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		text.text = "LVが上がったらアビリティをGET！これが大事よ！\nさぁ、前の画面に戻りましょう。";
		text.gameObject.transform.SetPosY(-30);
		UISprite waitIcon = meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
		waitIcon.gameObject.SetActive(false);
		UITexture handPosition = meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
		handPosition.gameObject.SetActive(false);

		buttonOk = transform.Find("MainWindow/Background/Under/ButtonOK").GetComponent<CommonButton>();
		// Re-enables the OK button that Show disabled during the prologue, so OnClickOk can move
		// on to state 10.
		buttonOk.Enable();
	}

	public void OnClickConfirmCancel()
	{
		// Same cleanup as the end of OnClickConfirmOk, but no request is sent.
		AppMain.GetInstance().RemoveEscape(OnClickConfirmCancel);
		confirmWindow.Hide();
		confirmYesButton.gameObject.SetActive (true);
		confirmNoButton.gameObject.transform.SetPosX (-150);
	}

	public void OnClickSetSkillOk()
	{
		// The new skill is equipped locally first; the window closes only when the request
		// finishes.
		this.userMedal.currentSkillId = selectAbility.abilityData.value;
		var api2 = new WebAPI.Users.Medals.SetSkill.Post();
		api2.medalId = userMedal.id;
		api2.skillId = userMedal.currentSkillId;
		api2.onFinished = (WebAPI.Base obj) => {
			setSkillWindow.Hide();
		};
		WebAPIProcess.GetInstance().Begin(api2);
	}

	public void OnClickSetSkillCancel()
	{
		setSkillWindow.Hide();
	}

	/// <summary>
	/// One clickable entry in a category row. rank, groupIndex and index locate it in the medal's
	/// learned-ability data.
	/// </summary>
	public class Ability
	{
		public GameObject obj;
		public UISprite background;
		public UISprite cost;
		public UILabel costLabel;
		public UISprite acquisition;
		public UILabel textLabel;
		public MasterAbilityData abilityData;
		public Category category;
		/// <summary>
		/// Set by UpdateAbility: true only when the entry is unlearned and either comes first or
		/// follows a learned entry.
		/// </summary>
		public bool canLearning;
		public int index;
		public int groupIndex;
		public int rank;
	}

	/// <summary>
	/// One collapsible row for one ability group. Its header object and its children container are
	/// separate objects under the scroll view.
	/// </summary>
	public class Category
	{
		public GameObject obj;
		public GameObject children;
		public UISprite background;
		public UISprite plusSprite;
		public UILabel textLabel;
		public UISprite gaugeSprite;
		public UILabel percentLabel;
		public MasterAbilityGroupData abilityGroup;
		public Category parentCategory;
		public bool isOpen;
		public bool isMaster;
		public TweenScale tweenScale;
		public List<Ability> abilityList = new List<Ability>();
	}

	/// <summary>
	/// The skill preview object built in UpdateSkill; only the child references it needs are looked
	/// up here.
	/// </summary>
	public class SkillItem
	{
		public GameObject obj;
		public UISprite rangeSprite;
		public UILabel nameLabel;
		public UILabel descriptionLabel;
		public CommonButton battleButton;
		public UISprite EquipmentSprite;
		public long skillId;

		public SkillItem(GameObject obj, long skillId)
		{
			this.obj = obj;
			this.skillId = skillId;
			// This is the same RangeOriginSprite child that UpdateSkill moves over the origin
			// cell.
			this.rangeSprite = this.obj.transform.Find("RangeOriginSprite").GetComponent<UISprite>();
			this.nameLabel = this.obj.transform.Find("SkillName").GetComponent<UILabel>();
			this.descriptionLabel = this.obj.transform.Find("SkillDescription").GetComponent<UILabel>();
		}
	}
}
