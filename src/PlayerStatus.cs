/*
 * Drives a player status screen that shows either the local player's data or a friend's. It shows
 * name, level and experience, a quest medal set and a row of pageable raid sets, and the stat
 * breakdown of the chosen set. Start picks whose data to show from the static otherUserId. It then
 * builds the buttons, the status view and the sets, in that order, because ChangeEquipment needs
 * both the buttons and the status view. Each set has four slots. A slot's stats are filled by
 * UpdateEquipmentStatus and then summed by SetEquipmentStatus. Tabs, page buttons and flicks all
 * route through ChangeEquipment, which refreshes the displayed set, the character animation and
 * the labels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class PlayerStatus : MonoBehaviour
{
	[SerializeField]
	public UILabel playerName;

	[SerializeField]
	public UILabel playerLevel;

	[SerializeField]
	public UILabel expLabel;

	[SerializeField]
	public UISprite expGauge;

	[SerializeField]
	public UILabel attributeLabel;

	[SerializeField]
	public UISprite attributeSprite;

	[SerializeField]
	public UILabel rangeLabel;

	[SerializeField]
	public UISprite rangeSprite;

	[SerializeField]
	public UILabel calcTypeLabel;

	[SerializeField]
	public GameObject questObj;

	/// <summary>
	/// Holds the single quest set; ChangeEquipment compares against this reference to decide
	/// between quest and raid mode.
	/// </summary>
	public EquipmentData questEquipmentData;

	[SerializeField]
	public GameObject raidObj;

	/// <summary>
	/// Holds one entry per raid page; the order matches appData.userEquips for the local player, so
	/// Start and ChangeEquipment can use the same index for both.
	/// </summary>
	public EquipmentData[] raidEquipmentDataArray;

	[SerializeField]
	public UIScrollView equipmentDummuyScrollView;

	[SerializeField]
	public AutoScroll autoScroll;

	[SerializeField]
	public GameObject equipmentScrollView;

	public EquipmentData selectEquipment;

	[SerializeField]
	public GameObject[] buttonObjArray;

	public MedalButton[] buttonArray;

	public MedalButton selectMedalButton;

	[Serializable]
	public class TabData
	{
		[SerializeField]
		public UISprite back;

		[SerializeField]
		public UILabel label;

		public void Enable()
		{
			if(back != null) {
				back.spriteName = "tab_active";
			}
			if(label != null) {
				label.color = Color.black;
			}
		}

		public void Disable()
		{
			if(back != null) {
				back.spriteName = "tab";
			}
			if(label != null) {
				label.color = Color.white;
			}
		}
	}

	[SerializeField]
	public TabData equipmentQuestTab;

	[SerializeField]
	public TabData equipmentRaidTab;
	/// <summary>
	/// Points at whichever tab is active; ChangeTab compares against it by reference.
	/// </summary>
	private TabData equipmentSelectTab;

	[SerializeField]
	public CommonButton nextPageButton;

	[SerializeField]
	public CommonButton backPageButton;
	/// <summary>
	/// pageNo is the raid page currently shown, and UpdatePage keeps it clamped to 0..pageMax-1;
	/// pageMax is the number of raid sets built by CreateEquipment.
	/// </summary>
	private int pageNo;
	private int pageMax;
	/// <summary>
	/// Sets the horizontal gap between raid sets: set i is placed at x = 854 * i, so the third set
	/// sits at 1708.
	/// </summary>
	private static readonly int EQUIPMENT_SPACE = 854;

	[SerializeField]
	public CommonFlick commonFlick;

	[SerializeField]
	public TweenPosition tweenPosition;

	[SerializeField]
	public GameObject[] tweenObjArray;

	[SerializeField]
	public GameObject statusViewObj;
	private StatusView statusView;

	[SerializeField]
	public SkeletonAnimation spine;
	private bool spineAnime;

	[SerializeField]
	public GameObject baseMedal;

	[SerializeField]
	public GameObject baseEquipment;

	[SerializeField]
	public GameObject baseDummyDrag;

	[SerializeField]
	public GameObject prefabMenuMedal;

	[SerializeField]
	public GameObject prefabStatusUpWindow;

	[SerializeField]
	public GameObject prefabMedalAbility;

	[SerializeField]
	public GameObject prefabStatusView;

	[SerializeField]
	public CommonButton degreeButton;

	[SerializeField]
	public UILabel degreeLabel;

	[SerializeField]
	public CommonButton statusUpButton;
	private StatusUpWindow statusUpWindow;

	[SerializeField]
	public UILabel statusUpLabel;

	[SerializeField]
	public CommonButton equipmentEditButton;
	private AbilityWindow abilityWindow;

	/// <summary>
	/// Holds the medal under the current press, kept so that a following long press knows which
	/// medal to open; it is cleared when the drag leaves the medal.
	/// </summary>
	private UserMedalData selectMedal;

	private AppData appData;

	private bool isMyUserData;
	private UserData userData;
	/// <summary>
	/// Names the four slot positions; Max is the slot count and sizes every slot array.
	/// </summary>
	private enum SlotType : int
	{
		Main,
		Sub1,
		Sub2,
		Sub3,
		Max
	}
	
	public class EquipmentData
	{
		public GameObject obj;
		public Slot[] equipmentMedalArray;
		public UILabel equipNoLabel;
		/// <summary>
		/// Expects the cloned set to have a "Page" label child and children named "0" to "3", one
		/// per slot.
		/// </summary>
		public EquipmentData(GameObject obj)
		{
			this.obj = obj;
			equipNoLabel = this.obj.transform.Find("Page").GetComponent<UILabel>();
			equipmentMedalArray = new Slot[(int)SlotType.Max];
			for(int i = 0; i < equipmentMedalArray.Length; ++i) {
				equipmentMedalArray[i] = new Slot(this.obj.transform.Find(i.ToString()).gameObject);
			}
		}
	}

	/// <summary>
	/// Stores one slot's medal id and the stat values that count toward the total. userMedalId
	/// stays 0 when no medal is equipped, and the code uses that as its empty marker.
	/// </summary>
	public class Slot
	{
		public GameObject obj;
		public long userMedalId;
		public MenuMedal menuMedal;
		public CommonButton commonButton;
		public int life;
		public int attack;

		public int defense;
		public int intelligence;
		public int agility;
		public Slot(GameObject obj)
		{
			this.obj = obj;

		}
	}

	public class MedalButton
	{
		public GameObject obj;
		public CommonButton abilityButton;
		public UILabel apNumber;
		public MenuMedal menuMedal;

		/// <summary>
		/// Expects children named "AbilityButton" and "AbilityButton/ApNumber" under the button
		/// object.
		/// </summary>
		public MedalButton(GameObject obj)
		{
			this.obj = obj;
			abilityButton = this.obj.transform.Find("AbilityButton").GetComponent<CommonButton>();
			apNumber = this.obj.transform.Find("AbilityButton/ApNumber").GetComponent<UILabel>();
		}
	}
	/// <summary>
	/// Holds the user whose status is shown, where 0 means the local player; it is static so it can
	/// be set by SetOtherUserId before this screen starts.
	/// </summary>
	private static long otherUserId = 0;

	/// <summary>
	/// Names the status view rows: Player is the base stats row and the next four match the slots,
	/// so Main to Sub3 follow SlotType order.
	/// </summary>
	enum StatusAddType
	{
		Player,
		Main,
		Sub1,
		Sub2,
		Sub3,
		Max,
	}

	/// <summary>
	/// Holds one medal per slot for a single set, with null standing for an empty slot.
	/// </summary>
	public class OtherData
	{
		public UserMedalData[] userMedaldata = new UserMedalData[SlotType.Max.Get<SlotType>()];
	}

	private void Start()
	{
		appData = AppData.GetInstance();

		// Treats an id of 0 or the player's own id as the local player; any other id is looked up
		// among the friends.
		isMyUserData = otherUserId == appData.userData.id || otherUserId == 0;

		if(isMyUserData) {
			userData = appData.userData;
		} else {
			UserFriendData friend = appData.userFriends.Find((UserFriendData other) => {
				return (other.userData.id == otherUserId);
			});
			// Falls back to the first friend when the id is not in the list, which needs the list
			// to be non-empty.
			if(friend == null) {
				friend = appData.userFriends[0];
			} 
			userData = friend.userData;
			degreeButton.Disable();
			statusUpButton.Disable();
			equipmentEditButton.Disable();
		}

		equipmentSelectTab = equipmentQuestTab;
		equipmentSelectTab.Enable();

		// Creates the buttons and the status view first, because CreateEquipment calls
		// ChangeEquipment, which writes to both.
		CreateButton();
		CreateStatus();
		CreateEquipment();

		statusUpWindow = prefabStatusUpWindow.Clone(gameObject).GetComponent<StatusUpWindow>();
		// After base stats are raised, rebuilds the totals of the shown set and the header labels.
		statusUpWindow.commonWindow.onClose = (CommonWindow window) => {
			SetEquipmentStatus(selectEquipment);
			UpdateStatus();
		};
		abilityWindow = prefabMedalAbility.Clone(gameObject).GetComponent<AbilityWindow>();
		// After an ability change, refreshes the AP of the button that opened the window and
		// recomputes every slot's stats.
		abilityWindow.mainWindow.onClose = (CommonWindow window) => {
			SetMedalButton(selectMedalButton, selectMedalButton.menuMedal);
			UpdateEquipmentStatus();
		};

		commonFlick.onFlickRight = OnClickBackPage;
		commonFlick.onFlickLeft = OnClickNextPage;
		
		spine.state.End += (Spine.AnimationState state, int trackIndex) =>
		{
			spineAnime = false;
		};

		if(isMyUserData) {
			UserEquipData equip = appData.userEquips.Find(equips => equips.id == appData.userData.equipId);
			int equipNo = appData.userEquips.IndexOf(equip);
			if(equipNo != -1) {
				// Scrolls the drag surface by the negative of the equipped set's position so that
				// set is the one shown.
				equipmentDummuyScrollView.MoveRelative(-raidEquipmentDataArray[equipNo].obj.transform.localPosition);
				bool isRaidObj = raidObj.activeSelf;
				// Turns raidObj on for a moment, because UpdatePage does nothing while the raid
				// view is hidden; pageNo would otherwise stay at 0.
				raidObj.SetActive(true);
				UpdatePage(equipNo);
				raidObj.SetActive(isRaidObj);
			}
		}
		// Clears the id so the next opening shows the local player unless SetOtherUserId is called
		// again.
		otherUserId = 0;
		statusUpButton.Hide();
	}

	private void Update()
	{
		// Copies the dummy scroll view's position to the visible set each frame, so dragging the
		// dummy view moves the sets with it.
		equipmentScrollView.transform.localPosition = equipmentDummuyScrollView.transform.localPosition;

		Vector3 pos = tweenPosition.transform.localPosition;
		foreach(GameObject obj in tweenObjArray) {
			obj.transform.localPosition = pos;
		}
	}
	private void CreateEquipment()
	{
		OtherData questEquipUserMedals = new OtherData();
		List<OtherData> raidEquipUserMedalsList = new List<OtherData>();
		if(isMyUserData) {
			foreach(UserEquipData equip in appData.userEquips) {
				OtherData raidUserMedals = new OtherData();
				for(int i = 0; i < equip.userMedalIds.Length; ++i) {
					// Leaves the slot null when the medal id is not found in userMedals, so that
					// slot is built empty; a set with more than four ids would overflow the
					// four-entry array.
					appData.userMedals.TryGetValue(equip.userMedalIds[i], out raidUserMedals.userMedaldata[i]);
				}
				raidEquipUserMedalsList.Add(raidUserMedals);
			}

			for(int i = 0; i < appData.userQuestEquip.userMedalIds.Length; ++i) {
				appData.userMedals.TryGetValue(appData.userQuestEquip.userMedalIds[i], out questEquipUserMedals.userMedaldata[i]);
			}
		} else {
			UserFriendData friend = appData.userFriends.Find((UserFriendData other) => {
				return (other.userData.id == otherUserId);
			});
			if(friend == null) {
				friend = appData.userFriends[0];
			}
			// Builds four raid sets for a friend, one per SlotType value, and each one holds the
			// same four friend medals.
			for(int i = 0; i < (int)SlotType.Max; ++i) {
				OtherData raidUserMedals = new OtherData();
				raidUserMedals.userMedaldata[0] = friend.userMedals[0];
				raidUserMedals.userMedaldata[1] = friend.userMedals[1];
				raidUserMedals.userMedaldata[2] = friend.userMedals[2];
				raidUserMedals.userMedaldata[3] = friend.userMedals[3];
				raidEquipUserMedalsList.Add(raidUserMedals);
			}

			questEquipUserMedals.userMedaldata[0] = friend.userMedals[0];
			questEquipUserMedals.userMedaldata[1] = friend.userMedals[1];
			questEquipUserMedals.userMedaldata[2] = friend.userMedals[2];
			questEquipUserMedals.userMedaldata[3] = friend.userMedals[3];


		}
		pageMax = raidEquipUserMedalsList.Count;
		pageNo = 0;

		raidEquipmentDataArray = new EquipmentData[raidEquipUserMedalsList.Count];

		GameObject obj;
		Vector3 pos = Vector3.zero;
		// Places a drag target in the dummy view and a matching set in the visible view at the
		// same x, so the two views line up as Update copies the position.
		for(int i = 0; i < raidEquipmentDataArray.Length; ++i) {
			obj = baseDummyDrag.Clone(equipmentDummuyScrollView.gameObject);
			obj.transform.localPosition = pos;
			obj.name = "DummuyObj";

			obj = baseEquipment.Clone(equipmentScrollView);
			raidEquipmentDataArray[i] = new EquipmentData(obj);
			// Labels each set with its 1-based page and the page count, for example the second of
			// three sets shows 2/3.
			raidEquipmentDataArray[i].equipNoLabel.text = string.Format("装備セット{0}/{1}", (i + 1), pageMax);
			obj.transform.localPosition = pos;
			obj.name = "EquipmentObj";

			pos.x += EQUIPMENT_SPACE;

		}
		obj = baseEquipment.Clone(questObj);
		obj.name = "EquipmentObj";
		questEquipmentData = new EquipmentData(obj);

		// 送られてきたデータにセット
		int page = 0;
		foreach(OtherData equipUserMedals in raidEquipUserMedalsList) {
			CreateEquipmentData(raidEquipmentDataArray[page], equipUserMedals);
			++page;
		}
		CreateEquipmentData(questEquipmentData, questEquipUserMedals);
		// Shows the quest set first, and this must come before UpdateEquipmentStatus, which reads
		// selectEquipment.
		ChangeEquipment(questEquipmentData);
		UpdateEquipmentStatus();
	}

	private void CreateEquipmentData(EquipmentData equipmentData, OtherData other)
	{
		int count = equipmentData.equipmentMedalArray.Length;
		for(int i = 0; i < count; ++i) {
			// Fills slot i from medal i; a null medal leaves the slot empty, with no medal object
			// and an id of 0.
			SetSlot(equipmentData.equipmentMedalArray[i], other.userMedaldata[i]);
		}
	}

	private void CreateStatus()
	{
		UpdateStatus();

		statusView = prefabStatusView.Clone(statusViewObj).GetComponent<StatusView>();
		// Creates one row per StatusAddType value ahead of Max, the base row plus the four slot
		// rows.
		statusView.Init(StatusAddType.Max.Get<StatusAddType>());
		statusView.SetTotalName("総合");
		statusView.SetAddName(StatusAddType.Player.Get<StatusAddType>(), "基礎");
		statusView.SetAddName(StatusAddType.Main.Get<StatusAddType>(), "メイン");
		statusView.SetAddName(StatusAddType.Sub1.Get<StatusAddType>(), "サブ");
		statusView.SetAddName(StatusAddType.Sub2.Get<StatusAddType>(), "サブ");
		statusView.SetAddName(StatusAddType.Sub3.Get<StatusAddType>(), "サブ");
		statusView.SetDepth(6, 20);

	}

	private void UpdateStatus()
	{
		playerName.text = userData.name;
		playerLevel.text = string.Format("LV.{0}", userData.level);

		int nextLevel = userData.level + 1;
		// Updates the experience text and gauge only when the table has an entry for the next
		// level; at the top level they keep their previous values.
		if(nextLevel < appData.masterUserLevelUps.Count) {
			int totalExp = appData.masterUserLevelUps[userData.level].exp;
			int nextTotalExp = appData.masterUserLevelUps[nextLevel].exp;
			expLabel.text = string.Format("{0} / {1}", userData.exp, nextTotalExp);
			// Fills the gauge with progress inside the current level. For example, if level 5
			// needs 100 exp, level 6 needs 200, and the player has 150, the label reads 150 / 200
			// and the fill is 0.5.
			expGauge.fillAmount = (float)(userData.exp - totalExp) / (nextTotalExp - totalExp);
		}


		statusUpLabel.text = string.Format("PP:{0}", userData.statusAddPoint);
	}

	private void CreateButton()
	{
		// Creates one button wrapper per scene object; ChangeEquipment pairs button i with slot i,
		// so there must be no more buttons than slots.
		buttonArray = new MedalButton[buttonObjArray.Length];
		for(int i = 0; i < buttonArray.Length; ++i) {
			buttonArray[i] = new MedalButton(buttonObjArray[i]);
		}
	}

	private void ChangeEquipment(EquipmentData equipmentData)
	{
		if(equipmentData == questEquipmentData) {
			questObj.SetActive(true);
			raidObj.SetActive(false);
			// Tells the equipment edit scene whether the quest set or a raid set is being edited,
			// through a static flag.
			EquipmentEdit.questMode = true;

		} else {
			questObj.SetActive(false);
			raidObj.SetActive(true);
			EquipmentEdit.questMode = false;

			// Finds the page of the given set; UpdatePage clamps it and stores it in pageNo, which
			// the following lines read.
			int index = Array.IndexOf(raidEquipmentDataArray, equipmentData);
			UpdatePage(index);

			float pos = raidEquipmentDataArray[pageNo].obj.transform.localPosition.x;
			autoScroll.StartAutoScroll(pos, 0.3f, false);

			if(isMyUserData) {
				// Records the shown raid set as the equipped one, but only for the local player.
				appData.userData.equipId = appData.userEquips[pageNo].id;
			}
		}

		selectEquipment = equipmentData;

		// Loads the character animation from the main slot's medal, so slot 0 of the set must hold
		// a medal.
		MenuMedal menuMedal = equipmentData.equipmentMedalArray[0].menuMedal;
		spine.skeletonDataAsset = (SkeletonDataAsset)Instantiate(Resources.Load(string.Format("Skeletons/{0}", menuMedal.userMedal.masterMonster.spineFileName)));
		spine.Reset();
		spine.GetComponent<Renderer>().sortingOrder = 1100;
		// Starts looping the first entry of UNIT_ANIME_NAME on track 0, and resets the flag so
		// OnClickAnime can trigger again.
		spine.state.SetAnimation(0, ConstData.UNIT_ANIME_NAME[0], true);
		spineAnime = false;
		spine.state.End += (Spine.AnimationState state, int trackIndex) =>
		{
			spineAnime = false;
		};

		for(int i = 0; i < buttonArray.Length; ++i) {
			SetMedalButton(buttonArray[i], equipmentData.equipmentMedalArray[i].menuMedal);
		}

		SetEquipmentStatus(equipmentData);

		MasterMonsterData monster = equipmentData.equipmentMedalArray[0].menuMedal.userMedal.masterMonster;
		// Uses the main monster's attribute, range and calculation type enum values as indexes
		// into the ConstData name and icon tables.
		attributeLabel.text = ConstData.ATTRIBUTE_TEXT_NAMES[(int)monster.attribute];
		attributeSprite.spriteName = ConstData.ATTRIBUTE_ICON_NAMES[(int)monster.attribute];
		rangeLabel.text = ConstData.RANGE_TEXT_NAMES[(int)monster.range];
		rangeSprite.spriteName = ConstData.RANGE_ICON_NAMES[(int)monster.range];
		calcTypeLabel.text = ConstData.CALE_TYPE_NAMES[(int)monster.calckType];
	}

	private void SetSlot(Slot medal, UserMedalData userMedal)
	{
		if(userMedal != null) {
			// Clones the medal holder under the slot object and puts the MenuMedal under that
			// holder; OnPressMedal relies on this parent chain to find the slot.
			GameObject obj = baseMedal.Clone(medal.obj);
			medal.menuMedal = prefabMenuMedal.Clone(obj).GetComponent<MenuMedal>();
			medal.menuMedal.gameObject.transform.localScale = Vector3.one * 1.15f;
			medal.menuMedal.SetAttributeEnable(true);
			medal.menuMedal.SetRangeEnable(true);
			medal.menuMedal.SetRareEnable(true);
			medal.menuMedal.SetUserMedal(userMedal, appData.backupData.sortType);
			medal.menuMedal.SetDepth(50);
			medal.userMedalId = userMedal.id;
			medal.commonButton = obj.GetComponent<CommonButton>();
			// Gives long-press handling only to filled slots; empty slots get no button.
			medal.commonButton.onLongPress = OnLongPressMedal;
		}
	}

	private void SetEquipmentStatus(EquipmentData equipment)
	{
		int life = userData.life;
		int attack = userData.attack;
		int defense = userData.defense;
		int intelligence = userData.intelligence;
		int agility = userData.agility;
		// Shows the player's own stats as the base row; note that SetAdd and SetTotal take
		// intelligence before defense.
		statusView.SetAdd(StatusAddType.Player.Get<StatusAddType>(), life, attack, intelligence, defense, agility);

		// Adds each slot's already scaled stats to the base. For example, base life 100 with a
		// main medal giving 50 and three subs giving 5 each totals 165.
		foreach(Slot slot in equipment.equipmentMedalArray) {
			life += slot.life;
			attack += slot.attack;
			defense += slot.defense;
			intelligence += slot.intelligence;
			agility += slot.agility;
		}
		SetMedalStatus(StatusAddType.Main.Get<StatusAddType>(), equipment.equipmentMedalArray[0]);
		SetMedalStatus(StatusAddType.Sub1.Get<StatusAddType>(), equipment.equipmentMedalArray[1]);
		SetMedalStatus(StatusAddType.Sub2.Get<StatusAddType>(), equipment.equipmentMedalArray[2]);
		SetMedalStatus(StatusAddType.Sub3.Get<StatusAddType>(), equipment.equipmentMedalArray[3]);

		statusView.SetTotal(life, attack, intelligence, defense, agility);
	}

	private void SetMedalStatus(int index, Slot medal)
	{
		statusView.SetAdd(index, medal.life, medal.attack, medal.intelligence, medal.defense, medal.agility);
	}
	private void SetMedalButton(MedalButton medalButton, MenuMedal menuMedal)
	{
		// Shows AP 0 for an empty slot; the ability button is enabled only for the local player's
		// filled slots.
		int ap = 0;
		medalButton.menuMedal = menuMedal;
		if(menuMedal != null) {
			ap = menuMedal.userMedal.abilityPoint;
		}
		if(isMyUserData && menuMedal != null) {
			// Checks the collider state before toggling, so Enable or Disable is called only when
			// the state actually changes.
			if(!medalButton.abilityButton.GetComponent<Collider>().enabled) {
				medalButton.abilityButton.Enable();
			}
		} else {
			if(medalButton.abilityButton.GetComponent<Collider>().enabled) {
				medalButton.abilityButton.Disable();
			}
		}

		medalButton.apNumber.text = string.Format("AP:{0}", ap);
	}

	private void UpdatePage(int index)
	{
		// Ignores page changes while the raid view is hidden, so pageNo keeps its last value.
		if(!raidObj.activeSelf) {
			return;
		}

		// Clamps the index into the page range; with three pages, an index of 5 becomes 2, the
		// back button shows and the next button hides.
		if(index < 0) {
			index = 0;
		} else if(index > pageMax - 1) {
			index = pageMax - 1;
		}
		backPageButton.gameObject.SetActive(0 < index);
		nextPageButton.gameObject.SetActive(index < pageMax - 1);

		pageNo = index;
	}

	private void UpdateEquipmentStatus()
	{
		foreach(EquipmentData equipmentData in raidEquipmentDataArray) {
			// Counts the main medal at full value and each sub medal at one tenth; for example, a
			// sub summing to 123 life adds 12 after truncation.
			UpdateMedalStatus(equipmentData.equipmentMedalArray[0],1);
			UpdateMedalStatus(equipmentData.equipmentMedalArray[1],0.1f);
			UpdateMedalStatus(equipmentData.equipmentMedalArray[2],0.1f);
			UpdateMedalStatus(equipmentData.equipmentMedalArray[3],0.1f);
	
		}
		UpdateMedalStatus(questEquipmentData.equipmentMedalArray[0],1);
		UpdateMedalStatus(questEquipmentData.equipmentMedalArray[1], 0.1f);
		UpdateMedalStatus(questEquipmentData.equipmentMedalArray[2], 0.1f);
		UpdateMedalStatus(questEquipmentData.equipmentMedalArray[3], 0.1f);
		SetEquipmentStatus(selectEquipment);
	}

	private void UpdateMedalStatus(Slot medal,float mul)
	{
		// Zeroes the stats of an empty slot so it adds nothing to the totals.
		if(medal.userMedalId == 0) {
			medal.life = 0;
			medal.attack = 0;
			medal.intelligence = 0;
			medal.defense = 0;
			medal.agility = 0;
		} else {
			// Adds base, unite and ability values, scales the sum, and casts to int, which
			// truncates toward zero.
			medal.life = (int)((medal.menuMedal.userMedal.life + medal.menuMedal.userMedal.uniteLife + medal.menuMedal.userMedal.abilityLife)*mul);
			medal.attack = (int)((medal.menuMedal.userMedal.attack + medal.menuMedal.userMedal.uniteAttack + medal.menuMedal.userMedal.abilityAttack)*mul);
			medal.intelligence = (int)((medal.menuMedal.userMedal.intelligence + medal.menuMedal.userMedal.uniteIntelligence + medal.menuMedal.userMedal.abilityIntelligence)*mul);
			medal.defense = (int)((medal.menuMedal.userMedal.defense + medal.menuMedal.userMedal.uniteDefense + medal.menuMedal.userMedal.abilityDefense)*mul);
			medal.agility = (int)((medal.menuMedal.userMedal.agility + medal.menuMedal.userMedal.uniteAgility + medal.menuMedal.userMedal.abilityAgility)*mul);
		}
	}

	public void OnClickBack()
	{
		AppMain.GetInstance().ChangePrevScene(1);
	}

	/// <summary>
	/// Returns false when the tab is already active, so callers skip rebuilding the same set; it
	/// also moves the active tab's back sprite two depth steps above the inactive one.
	/// </summary>
	private bool ChangeTab(TabData tabSprite)
	{
		if(equipmentSelectTab != tabSprite) {
			equipmentSelectTab.back.depth -= 2;
			equipmentSelectTab.Disable();
			equipmentSelectTab = tabSprite;
			equipmentSelectTab.back.depth += 2;
			equipmentSelectTab.Enable();
			return true;
		}
		return false;
	}

	public void OnClickQuest()
	{
		if(ChangeTab(equipmentQuestTab)) {
			ChangeEquipment(questEquipmentData);
		}
	}

	public void OnClickRaid()
	{
		// Reopens the raid page last viewed, which is held in pageNo.
		if(pageNo < raidEquipmentDataArray.Length) {
			if(ChangeTab(equipmentRaidTab)) {
				ChangeEquipment(raidEquipmentDataArray[pageNo]);
			}
		}
	}

	public void OnClickNextPage()
	{
		int page = pageNo + 1;
		// Pages only while the raid view is shown and the target page exists; flicks use these
		// handlers too.
		if(raidObj.activeSelf && page < pageMax) {
			ChangeEquipment(raidEquipmentDataArray[page]);
		}
	}

	public void OnClickBackPage()
	{
		int page = pageNo - 1;
		if(raidObj.activeSelf && 0 <= page) {
			ChangeEquipment(raidEquipmentDataArray[page]);
		}
	}

	public void OnClickBasicStatusUp()
	{
		statusUpWindow.Show(null);
	}

	public void OnClickMedalAbiility(GameObject medalObj)
	{
		// Finds the wrapper whose object was clicked and remembers it, so the ability window's
		// close handler can update that button.
		MedalButton medalButton = Array.Find(buttonArray, (MedalButton button) => {
			return (button.obj == medalObj);
		});

		if(medalButton.menuMedal != null) {
			selectMedalButton = medalButton;
			abilityWindow.Show(medalButton.menuMedal.GetUserMedalID(), null);
		}
	}
	
	public void OnClickEquipEdit()
	{
		AppMain.GetInstance().ChangeScene(AppMain.Scene.EquipmentEdit, AppMain.SceneOption.Destroy, true);
	}

	public void OnPressMedal(GameObject obj)
	{
		Slot[] medals = selectEquipment.equipmentMedalArray;
		Slot medal = Array.Find(medals, (Slot slot) => {
			// Matches the pressed object's parent, the slot object, against the shown set's slots.
			return (slot.obj == obj.transform.parent.gameObject);
		});

		if(medal != null) {
			selectMedal = medal.menuMedal.userMedal;
		}
	}

	public void OnDragOutMedal()
	{
		selectMedal = null;
	}

	private void OnLongPressMedal(bool isLongPress)
	{
		// Opens the medal details scene only when a press picked a medal and has not dragged off
		// it; KeepAlive keeps this scene around so OnEnable can refresh it on return.
		if(selectMedal != null && isLongPress) {
			MedalDetailMain.SetMedal(selectMedal);
			AppMain.GetInstance().ChangeScene(AppMain.Scene.MedalDetailMain, AppMain.SceneOption.KeepAlive, true);
		}
	}

	private void OnEnable()
	{
		// 戻ってきたら更新
		if(raidEquipmentDataArray != null && isMyUserData) {
			foreach(EquipmentData equipmentData in raidEquipmentDataArray) {
				foreach(Slot medal in equipmentData.equipmentMedalArray) {
					if(medal.userMedalId != 0) {
						medal.menuMedal.SetUserMedal(medal.menuMedal.userMedal, appData.backupData.sortType);
					}
				}
			}
			foreach(Slot medal in questEquipmentData.equipmentMedalArray) {
				if(medal.userMedalId != 0) {
					medal.menuMedal.SetUserMedal(medal.menuMedal.userMedal, appData.backupData.sortType);
				}
			}
			UpdateEquipmentStatus();
		}

		MyMenu.GetInstance().Show();
		// Registers the back handler on enable and removes it on disable, so it is active only
		// while this screen is shown.
		AppMain.GetInstance().AddEscape(OnClickBack);
	}

	private void OnDisable()
	{
		MyMenu.GetInstance().Hide();
		AppMain.GetInstance().RemoveEscape(OnClickBack);
	}

	public void OnClickAnime()
	{
		// Plays the second animation entry once, then goes back to the looping idle; spineAnime
		// blocks retriggering until the state's End event clears it.
		if(!spineAnime) {
			spine.state.SetAnimation(0, ConstData.UNIT_ANIME_NAME[1], false);
			spine.state.AddAnimation(0, ConstData.UNIT_ANIME_NAME[0], true, 0.0f);
			spineAnime = true;
		}
	}

	public void OnClickDegree()
	{

	}

	/// <summary>
	/// Must be called before this screen's Start runs to show a friend's status; Start then resets
	/// the id to 0.
	/// </summary>
	public static void SetOtherUserId(long userId)
	{
		otherUserId = userId;
	}
}
