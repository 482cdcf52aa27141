using System.Collections;
using UnityEngine;

/// <summary>
/// A medal as the menus show it: the icon (loaded from the asset bundles), the rank frame, the
/// attribute, range and rank marks, the rank-up notice and a value label that follows the list's
/// sort order.
/// </summary>
public class MenuMedal : MonoBehaviour
{
	public UITexture medalAtlas;
	public UISprite frameSprite;
	public UISprite attributeSprite;
	public UISprite rangeSprite;
	public UISprite rareSprite;
	public UISprite noticeSprite;
	public UILabel valueLabel;

	/// <summary>The medal shown; null while a master medal is shown without a user medal.</summary>
	public UserMedalData userMedal = null;

	private MasterMedalData masterMedal = null;
	private UITexture illustTexture = null;
	private string loadedIconName = null;

	public void SetUserMedal(long userMedalId)
	{
		UserMedalData medal;
		if (AppData.GetInstance().userMedals.TryGetValue(userMedalId, out medal)) {
			SetUserMedal(medal);
		} else {
			// Not a user medal: the unite windows pass the master medal id.
			SetUserMedalIgnore(userMedalId);
		}
	}

	public void SetUserMedal(long userMedalId, ConstData.SortType sortType)
	{
		SetUserMedal(AppData.GetInstance().userMedals[userMedalId], sortType);
	}

	public void SetUserMedal(UserMedalData medal)
	{
		SetUserMedal(medal, ConstData.SortType.Level);
	}

	public void SetUserMedal(UserMedalData medal, ConstData.SortType sortType)
	{
		userMedal = medal;
		masterMedal = medal.masterMedal;
		frameSprite.spriteName = string.Format("rank{0}", medal.rarity);
		rareSprite.spriteName = string.Format("rare{0}", medal.rarity);
		SetMonster(medal.masterMonster);
		valueLabel.text = GetValueText(medal, sortType);
		noticeSprite.gameObject.SetActive(medal.isEnabledRankUp);
		RefreshIcon();
	}

	/// <summary>Shows a master medal (icon, attribute, range) without any user medal's values.</summary>
	public void SetUserMedalIgnore(long masterMedalId)
	{
		AppData appData = AppData.GetInstance();
		userMedal = null;
		masterMedal = appData.masterMedals[masterMedalId];
		SetMonster(appData.masterMonsters[masterMedal.masterMonsterId]);
		valueLabel.text = string.Empty;
		noticeSprite.gameObject.SetActive(false);
		RefreshIcon();
	}

	public long GetUserMedalID()
	{
		return userMedal != null ? userMedal.id : 0;
	}

	/// <summary>Shows the frame of the next rank (the rank-up preview).</summary>
	public void SetNextRank()
	{
		frameSprite.spriteName = string.Format("rank{0}", Mathf.Min(userMedal.rarity + 1, ConstData.RANK_LIMIT_MAX));
	}

	/// <summary>Also shows the medal's picture in this texture (the detail screen's illustration).</summary>
	public void SetMedalIllustTex(UITexture texture)
	{
		illustTexture = texture;
		loadedIconName = null;
		RefreshIcon();
	}

	public void SetDepth(int depth)
	{
		medalAtlas.depth = depth;
		frameSprite.depth = depth + 1;
		attributeSprite.depth = depth + 2;
		rangeSprite.depth = depth + 2;
		rareSprite.depth = depth + 2;
		noticeSprite.depth = depth + 2;
		valueLabel.depth = depth + 2;
	}

	public void SetAttributeEnable(bool enable)
	{
		attributeSprite.gameObject.SetActive(enable);
	}

	public void SetRangeEnable(bool enable)
	{
		rangeSprite.gameObject.SetActive(enable);
	}

	public void SetRareEnable(bool enable)
	{
		rareSprite.gameObject.SetActive(enable);
	}

	public void SetNoticeEnable(bool enable)
	{
		noticeSprite.gameObject.SetActive(enable);
	}

	/// <summary>Redraws a medal view from AppData's current copy of its medal (after a rank-up or unite).</summary>
	public static void AsyncRefreshUserMedalView(MenuMedal menuMedal)
	{
		if (menuMedal == null || menuMedal.userMedal == null) {
			return;
		}
		UserMedalData medal;
		if (AppData.GetInstance().userMedals.TryGetValue(menuMedal.userMedal.id, out medal)) {
			menuMedal.SetUserMedal(medal, AppData.GetInstance().backupData.sortType);
		}
	}

	/// <summary>
	/// The key the medal list sorts by (ordinal string order): the sort value first, largest first
	/// (the attribute smallest first), then the medal id.
	/// </summary>
	public static string MakeSortKey(UserMedalData medal, ConstData.SortType sortType)
	{
		long value = GetSortValue(medal, sortType);
		if (sortType != ConstData.SortType.Attribute) {
			value = 999999999L - value;
		}
		return string.Format("{0:D10}{1:D20}", value, medal.id);
	}

	private static long GetSortValue(UserMedalData medal, ConstData.SortType sortType)
	{
		switch (sortType) {
		case ConstData.SortType.Rank: return medal.rarity;
		case ConstData.SortType.Attribute: return medal.masterMonster != null ? (long)medal.masterMonster.attribute : 0;
		case ConstData.SortType.Ability: return medal.abilityPoint;
		case ConstData.SortType.Unite: return medal.uniteCount;
		case ConstData.SortType.Life: return medal.life + medal.uniteLife + medal.abilityLife;
		case ConstData.SortType.Attack: return medal.attack + medal.uniteAttack + medal.abilityAttack;
		case ConstData.SortType.Intelligence: return medal.intelligence + medal.uniteIntelligence + medal.abilityIntelligence;
		case ConstData.SortType.Defense: return medal.defense + medal.uniteDefense + medal.abilityDefense;
		case ConstData.SortType.Agility: return medal.agility + medal.uniteAgility + medal.abilityAgility;
		default: return medal.level;
		}
	}

	private static string GetValueText(UserMedalData medal, ConstData.SortType sortType)
	{
		switch (sortType) {
		case ConstData.SortType.Ability: return string.Format("AP{0}", medal.abilityPoint);
		case ConstData.SortType.Unite: return string.Format("Unite{0}", medal.uniteCount);
		case ConstData.SortType.Life:
		case ConstData.SortType.Attack:
		case ConstData.SortType.Intelligence:
		case ConstData.SortType.Defense:
		case ConstData.SortType.Agility:
			return GetSortValue(medal, sortType).ToString();
		default: return string.Format("Lv.{0}", medal.level);
		}
	}

	private void SetMonster(MasterMonsterData monster)
	{
		attributeSprite.spriteName = ConstData.ATTRIBUTE_ICON_NAMES[(int)monster.attribute];
		rangeSprite.spriteName = ConstData.RANGE_ICON_NAMES[(int)monster.range];
	}

	void OnEnable()
	{
		RefreshIcon();
	}

	private void RefreshIcon()
	{
		if (masterMedal == null || !gameObject.activeInHierarchy) {
			return;
		}
		string iconName = string.Format("{0}.png", masterMedal.medalIconFileName);
		if (iconName == loadedIconName) {
			return;
		}
		loadedIconName = iconName;
		StartCoroutine(LoadIcon(iconName));
	}

	private IEnumerator LoadIcon(string iconName)
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(iconName, typeof(Texture), true, (assetName, asset) => {
			if (assetName != loadedIconName) {
				return;
			}
			medalAtlas.mainTexture = asset as Texture;
			if (illustTexture != null) {
				illustTexture.mainTexture = asset as Texture;
			}
		});
	}
}
