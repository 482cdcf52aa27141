/*
 * Turns master-data rows from a server reply into typed objects. Each Master* class reads its
 * fields from one Dictionary<string, object> through the Get* readers. MasterDataReader reads the
 * nested list shapes: pair lists, jagged string arrays and jagged int arrays. ToPairs is the
 * shared step. GetPairsArray calls it once per stage, MasterMedalRankUpData once per rarity slot,
 * and MasterMedalRecipeData once for its whole list. The readers keep no state, so the
 * constructors can run in any order.
 */
using System;
using System.Collections.Generic;

// Master data rows. Each class has a plain constructor (CSV<T> fills the public fields by name) and
// one from the Dictionary<string, object> of a server reply, whose keys are the snake_case of the
// field names (masterMonsterId -> "master_monster_id"). A missing key leaves the default.

/// <summary>Reads of the nested JSON shapes the master rows use.</summary>
public static class MasterDataReader
{
	/// <summary>[[id, n], ...] per slot: [[[id, n], [id, n]], [[id, n]], null, ...]. A null slot stays null.</summary>
	public static List<KeyValuePair<long, int>> ToPairs(object value)
	{
		// Anything that is not a list (null, a number, a missing slot) gives null rather than an
		// empty list, so callers can tell a null slot from an empty one. GetPairsArray and
		// MasterMedalRecipeData turn that null into an empty collection; MasterMedalRankUpData
		// keeps it.
		var list = value as IList<object>;
		if (list == null) return null;
		var pairs = new List<KeyValuePair<long, int>>();
		foreach (object o in list) {
			// Each element must be a list of at least two entries. A null element, a non-list
			// element or a shorter pair throws. For example, [[12, 3], [40, 1]] gives the pairs
			// (12, 3) and (40, 1).
			var pair = (IList<object>)o;
			// Convert accepts any numeric or numeric-string JSON value. A count beyond int range
			// throws OverflowException instead of wrapping.
			pairs.Add(new KeyValuePair<long, int>(Convert.ToInt64(pair[0]), Convert.ToInt32(pair[1])));
		}
		return pairs;
	}

	public static KeyValuePair<long, int>[][] GetPairsArray(Dictionary<string, object> d, string key)
	{
		object v;
		// A missing key and a value that is not a list are treated alike. Both give an empty outer
		// array, never null.
		var list = d.TryGetValue(key, out v) ? v as IList<object> : null;
		if (list == null) return new KeyValuePair<long, int>[0][];
		// The outer array has one entry per stage in the reply, including stages that have no
		// candidates.
		var result = new KeyValuePair<long, int>[list.Count][];
		for (int i = 0; i < list.Count; i++) {
			var pairs = ToPairs(list[i]);
			// A null slot becomes an empty inner array, so no result[i] is null. For example,
			// [[[5, 70], [6, 30]], null] gives inner lengths 2 and 0.
			result[i] = pairs == null ? new KeyValuePair<long, int>[0] : pairs.ToArray();
		}
		return result;
	}

	public static string[][] GetStringArray2(Dictionary<string, object> d, string key)
	{
		object v;
		var list = d.TryGetValue(key, out v) ? v as IList<object> : null;
		// As in GetPairsArray, a missing or non-list value gives an empty outer array rather than
		// null.
		if (list == null) return new string[0][];
		var result = new string[list.Count][];
		for (int i = 0; i < list.Count; i++) {
			// A row that is not a list becomes an empty row rather than null.
			var inner = list[i] as IList<object> ?? new List<object>();
			result[i] = new string[inner.Count];
			// Null entries stay null strings; others go through ToString, so a number 3 in the
			// reply becomes "3".
			for (int j = 0; j < inner.Count; j++) result[i][j] = inner[j] == null ? null : inner[j].ToString();
		}
		return result;
	}

	public static int[][] GetIntArray2(Dictionary<string, object> d, string key)
	{
		// Missing-key handling is left to GetLongArray2, and this method uses its rows as they
		// come.
		long[][] rows = d.GetLongArray2(key);
		var result = new int[rows.Length][];
		for (int i = 0; i < rows.Length; i++) {
			result[i] = new int[rows[i].Length];
			// Each long is narrowed with a plain cast, so in the default unchecked context a value
			// beyond int range wraps instead of throwing.
			for (int j = 0; j < rows[i].Length; j++) result[i][j] = (int)rows[i][j];
		}
		return result;
	}
}

public class MasterAbilityData
{
	public long id;
	public ConstData.AbilityType type;
	public string name;
	public string description;
	/// <summary>The amount the ability adds; for AbilityType.Skill the master skill id.</summary>
	public int value;
	public int consumePoint;

	public MasterAbilityData() {}

	public MasterAbilityData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		// Casting an int to an enum does not check that the value is a defined member, so an
		// unknown type number is kept as it is.
		type = (ConstData.AbilityType)d.GetInt("type");
		name = d.GetString("name");
		description = d.GetString("description");
		value = d.GetInt("value");
		consumePoint = d.GetInt("consume_point");
	}
}

public class MasterAbilityGroupData
{
	public long id;
	public string name;
	/// <summary>
	/// The initialiser gives rows from the plain constructor an empty list rather than null. The
	/// dictionary constructor replaces it with a new list holding a copy of the array's ids.
	/// </summary>
	public List<long> masterAbilityIds = new List<long>();

	public MasterAbilityGroupData() {}

	public MasterAbilityGroupData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		name = d.GetString("name");
		masterAbilityIds = new List<long>(d.GetLongArray("master_ability_ids"));
	}
}

public class MasterAreaData
{
	public long id;
	public string name;
	public float x;
	public float y;
	/// <summary>The area this one is reached from; 0 for the first area.</summary>
	public long beforeAreaId;
	public bool isNew;
	/// <summary>
	/// Neither constructor fills masterQuests; it starts empty, and only code outside these
	/// constructors can add quests to it.
	/// </summary>
	public List<MasterQuestData> masterQuests = new List<MasterQuestData>();

	public MasterAreaData() {}

	public MasterAreaData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		name = d.GetString("name");
		x = d.GetFloat("x");
		y = d.GetFloat("y");
		// With 0 marking the first area, a chain of areas ends where beforeAreaId is 0.
		beforeAreaId = d.GetLong("before_area_id");
		isNew = d.GetBool("is_new");
	}
}

public class MasterQuestData
{
	public long id;
	public long areaId;
	public string name;
	public int stamina;
	public int difficulty;
	/// <summary>The quest that must be cleared first; 0 for none.</summary>
	public int beforeQuestId;
	/// <summary>Master medal ids shown as the quest's rewards.</summary>
	public long[] medals = new long[0];
	/// <summary>Master item ids shown as the quest's rewards.</summary>
	public long[] items = new long[0];
	public bool isBonusAd;
	/// <summary>Drama played before / after the quest; null for none.</summary>
	public string startDramaFileName;
	public string endDramaFileName;
	public long[] memberIds = new long[0];
	/// <summary>Per stage (wave): the candidate (enemy group id, rate) pairs.</summary>
	public KeyValuePair<long, int>[][] groupIds = new KeyValuePair<long, int>[0][];
	/// <summary>Per stage: the field file names, parallel to groupIds.</summary>
	public string[][] fieldFileNames = new string[0][];

	public MasterQuestData() {}

	public MasterQuestData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		areaId = d.GetLong("area_id");
		name = d.GetString("name");
		stamina = d.GetInt("stamina");
		difficulty = d.GetInt("difficulty");
		// The id is read as an int, while quest ids elsewhere are longs.
		beforeQuestId = d.GetInt("before_quest_id");
		medals = d.GetLongArray("medals");
		items = d.GetLongArray("items");
		isBonusAd = d.GetBool("is_bonus_ad");
		startDramaFileName = d.GetString("start_drama_file_name");
		endDramaFileName = d.GetString("end_drama_file_name");
		memberIds = d.GetLongArray("member_ids");
		// groupIds and fieldFileNames are read separately, and nothing here compares their
		// lengths. Code that indexes both by stage has to check each one.
		groupIds = MasterDataReader.GetPairsArray(d, "group_ids");
		fieldFileNames = MasterDataReader.GetStringArray2(d, "field_file_names");
	}
}

public class MasterRaidData
{
	public long id;
	public string name;
	/// <summary>
	/// These have the same shapes as MasterQuestData.groupIds and fieldFileNames and use the same
	/// readers, so a missing key gives an empty array here too.
	/// </summary>
	public KeyValuePair<long, int>[][] groupIds = new KeyValuePair<long, int>[0][];
	public string[][] fieldFileNames = new string[0][];

	public MasterRaidData() {}

	public MasterRaidData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		name = d.GetString("name");
		groupIds = MasterDataReader.GetPairsArray(d, "group_ids");
		fieldFileNames = MasterDataReader.GetStringArray2(d, "field_file_names");
	}
}

public class MasterEnemyData
{
	public long id;
	public long masterMonsterId;
	/// <summary>
	/// These start as empty arrays, so a row from the plain constructor that is never filled has no
	/// skills or abilities rather than null.
	/// </summary>
	public long[] masterSkillIds = new long[0];
	public long[] masterAbilityIds = new long[0];
	public long masterDropMedalId;
	public long masterItemId;
	public int dropRate;
	public int exp;
	public int gold;
	public bool boss;
	public int life;
	public int attack;
	public int defense;
	public int agility;
	public int intelligence;

	public MasterEnemyData() {}

	public MasterEnemyData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		masterMonsterId = d.GetLong("master_monster_id");
		masterSkillIds = d.GetLongArray("master_skill_ids");
		masterAbilityIds = d.GetLongArray("master_ability_ids");
		masterDropMedalId = d.GetLong("master_drop_medal_id");
		masterItemId = d.GetLong("master_item_id");
		dropRate = d.GetInt("drop_rate");
		exp = d.GetInt("exp");
		gold = d.GetInt("gold");
		boss = d.GetBool("boss");
		life = d.GetInt("life");
		attack = d.GetInt("attack");
		defense = d.GetInt("defense");
		agility = d.GetInt("agility");
		intelligence = d.GetInt("intelligence");
	}
}

public class MasterEnemyGroupData
{
	public long id;
	/// <summary>
	/// enemyIds and positions are paired only by index, and nothing here compares their lengths.
	/// </summary>
	public long[] enemyIds = new long[0];
	/// <summary>Cell of each enemy, parallel to enemyIds.</summary>
	public long[] positions = new long[0];

	public MasterEnemyGroupData() {}

	public MasterEnemyGroupData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		enemyIds = d.GetLongArray("enemy_ids");
		positions = d.GetLongArray("positions");
	}
}

public class MasterEnemyFormation
{
	public long id;
	public long groupId;
	/// <summary>3×3 cells: the effect kind (FormationBase.effective).</summary>
	public int[,] effective = new int[3, 3];
	/// <summary>3×3 cells: the effect amount (FormationBase.effectiveValue).</summary>
	public int[,] effectiveValue = new int[3, 3];

	public MasterEnemyFormation() {}

	public MasterEnemyFormation(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		groupId = d.GetLong("group_id");
		// effective and effectiveValue come from separate keys, so a cell's kind and amount match
		// only if the two matrices line up.
		effective = d.GetIntMatrix("effective");
		effectiveValue = d.GetIntMatrix("effective_value");
	}
}

public class MasterEnemyAi
{
	public long id;
	public long masterEnemyId;
	public long masterSkillId;
	/// <summary>
	/// This is a float, unlike the whole-number times in MasterSkillData.
	/// </summary>
	public float actionTime;

	public MasterEnemyAi() {}

	public MasterEnemyAi(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		masterEnemyId = d.GetLong("master_enemy_id");
		masterSkillId = d.GetLong("master_skill_id");
		actionTime = d.GetFloat("action_time");
	}
}

public class MasterItemData
{
	public long id;
	public string name;
	public ConstData.ItemType type;
	public string description;
	public string itemFileName;
	public int disposalPrice;

	public MasterItemData() {}

	public MasterItemData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		name = d.GetString("name");
		// As with the other enum casts, an undefined number is stored without a check.
		type = (ConstData.ItemType)d.GetInt("type");
		description = d.GetString("description");
		itemFileName = d.GetString("item_file_name");
		disposalPrice = d.GetInt("disposal_price");
	}
}

public class MasterMedalData
{
	public long id;
	public long masterMonsterId;
	public string medalIconFileName;
	public int life;
	public int hitRate;
	/// <summary>Per rank: the master ability group ids the medal can learn from.</summary>
	public long[][] abilityGroups = new long[0][];

	public MasterMedalData() {}

	public MasterMedalData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		masterMonsterId = d.GetLong("master_monster_id");
		medalIconFileName = d.GetString("medal_icon_file_name");
		life = d.GetInt("life");
		hitRate = d.GetInt("hit_rate");
		// The jagged shape and the handling of a missing key come from GetLongArray2.
		abilityGroups = d.GetLongArray2("ability_groups");
	}
}

public class MasterMedalLevelUpData
{
	/// <summary>
	/// Level-up rows carry no id; the level itself identifies the row.
	/// </summary>
	public int level;
	public int exp;

	public MasterMedalLevelUpData() {}

	public MasterMedalLevelUpData(Dictionary<string, object> d)
	{
		level = d.GetInt("level");
		exp = d.GetInt("exp");
	}
}

public class MasterUserLevelUpData
{
	public int level;
	public int exp;

	public MasterUserLevelUpData() {}

	public MasterUserLevelUpData(Dictionary<string, object> d)
	{
		level = d.GetInt("level");
		exp = d.GetInt("exp");
	}
}

public class MasterMedalRankUpData
{
	public long id;
	public long masterMedalId;
	/// <summary>Per target rarity (0-6): the (master item id, amount) pairs needed, or null.</summary>
	public List<KeyValuePair<long, int>>[] materials = new List<KeyValuePair<long, int>>[7];

	public MasterMedalRankUpData() {}

	public MasterMedalRankUpData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		masterMedalId = d.GetLong("master_medal_id");
		object v;
		var list = d.TryGetValue("materials", out v) ? v as IList<object> : null;
		if (list != null) {
			// When the reply has a materials list, the array is replaced by one as long as that
			// list, so its length follows the data, not the 7 of the initialiser. A missing or
			// non-list value keeps the seven null slots.
			materials = new List<KeyValuePair<long, int>>[list.Count];
			// ToPairs leaves a slot null when it is not a list. For example, [null, [[101, 2]]]
			// gives a null slot 0 and one pair (101, 2) in slot 1.
			for (int i = 0; i < list.Count; i++) materials[i] = MasterDataReader.ToPairs(list[i]);
		}
	}
}

public class MasterMedalRecipeData
{
	public long id;
	public long masterMedalId;
	public int successRate;
	/// <summary>(master item id, required number) pairs.</summary>
	public List<KeyValuePair<long, int>> materials = new List<KeyValuePair<long, int>>();

	public MasterMedalRecipeData() {}

	public MasterMedalRecipeData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		masterMedalId = d.GetLong("master_medal_id");
		successRate = d.GetInt("success_rate");
		object v;
		// TryGetValue selects the value, or null when the key is missing. ToPairs also gives null
		// for a non-list, and ?? turns either case into an empty list, so materials is never null
		// after this constructor.
		materials = MasterDataReader.ToPairs(d.TryGetValue("materials", out v) ? v : null) ?? new List<KeyValuePair<long, int>>();
	}
}

public class MasterMonsterData
{
	public long id;
	public string name;
	public string spineFileName;
	public ConstData.Attribute attribute;
	public ConstData.Range range;
	public ConstData.CalcType calckType;
	public string targetEffectName;
	public float targetEffectStartTime;
	public float targetEffectOffsetY;
	public string shootEffectName;
	public float shootEffectStartTime;
	public float shootEffectOffsetY;
	public string seFileName;

	public MasterMonsterData() {}

	public MasterMonsterData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		name = d.GetString("name");
		spineFileName = d.GetString("spine_file_name");
		attribute = (ConstData.Attribute)d.GetInt("attribute");
		range = (ConstData.Range)d.GetInt("range");
		// The dictionary key follows the field's own spelling, in line with the snake_case rule.
		calckType = (ConstData.CalcType)d.GetInt("calck_type");
		targetEffectName = d.GetString("target_effect_name");
		targetEffectStartTime = d.GetFloat("target_effect_start_time");
		targetEffectOffsetY = d.GetFloat("target_effect_offset_y");
		shootEffectName = d.GetString("shoot_effect_name");
		shootEffectStartTime = d.GetFloat("shoot_effect_start_time");
		shootEffectOffsetY = d.GetFloat("shoot_effect_offset_y");
		seFileName = d.GetString("se_file_name");
	}
}

public class MasterPurchaseData
{
	public long id;
	public int price;
	public int quantity;
	public int bonus;

	public MasterPurchaseData() {}

	public MasterPurchaseData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		price = d.GetInt("price");
		quantity = d.GetInt("quantity");
		bonus = d.GetInt("bonus");
	}
}

public class MasterSkillData
{
	public long id;
	public string name;
	public string description;
	/// <summary>Index into the skill type names (Heal etc.).</summary>
	public int skillType;
	/// <summary>The master skill offset id.</summary>
	public int skillOffsetType;
	/// <summary>
	/// Both target types use unchecked enum casts, so a value outside the defined members is kept.
	/// </summary>
	public ConstData.TargetEnemyType targetEnemyType;
	public ConstData.TargetMemberType targetMemberType;
	public float coolDownTime;
	public int selfAttackCount;
	public ConstData.Attribute selfAttackAttribute;
	public int selfAttackRate;
	public int recoveryRate;
	public int abnormalStateRate;
	public int stoneRate;
	public int sleepTime;
	public int poisonTime;
	public int paralyzeCount;
	public int confuseTime;
	public int memberAttackRate;
	public int memberDefenseRate;
	public int memberIntelligenceRate;
	public int memberAgilityRate;
	public int memberDurationTime;
	public int enemyAttackRate;
	public int enemyDefenseRate;
	public int enemyIntelligenceRate;
	public int enemyAgilityRate;
	public int enemyDurationTime;
	public string shootEffectName;
	public string targetEffectName;
	public float targetEffectOffsetY;
	public string selfEffectName;
	public float selfEffectOffsetY;
	public string seFileName;

	public MasterSkillData() {}

	public MasterSkillData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		name = d.GetString("name");
		description = d.GetString("description");
		skillType = d.GetInt("skill_type");
		skillOffsetType = d.GetInt("skill_offset_type");
		targetEnemyType = (ConstData.TargetEnemyType)d.GetInt("target_enemy_type");
		targetMemberType = (ConstData.TargetMemberType)d.GetInt("target_member_type");
		// This is the only float among the timing fields. sleepTime, poisonTime, confuseTime and
		// the duration times are whole numbers.
		coolDownTime = d.GetFloat("cool_down_time");
		selfAttackCount = d.GetInt("self_attack_count");
		selfAttackAttribute = (ConstData.Attribute)d.GetInt("self_attack_attribute");
		selfAttackRate = d.GetInt("self_attack_rate");
		recoveryRate = d.GetInt("recovery_rate");
		// Each rate is read as an int as it stands, with no scaling or clamping here.
		abnormalStateRate = d.GetInt("abnormal_state_rate");
		stoneRate = d.GetInt("stone_rate");
		sleepTime = d.GetInt("sleep_time");
		poisonTime = d.GetInt("poison_time");
		paralyzeCount = d.GetInt("paralyze_count");
		confuseTime = d.GetInt("confuse_time");
		memberAttackRate = d.GetInt("member_attack_rate");
		memberDefenseRate = d.GetInt("member_defense_rate");
		memberIntelligenceRate = d.GetInt("member_intelligence_rate");
		memberAgilityRate = d.GetInt("member_agility_rate");
		memberDurationTime = d.GetInt("member_duration_time");
		enemyAttackRate = d.GetInt("enemy_attack_rate");
		enemyDefenseRate = d.GetInt("enemy_defense_rate");
		enemyIntelligenceRate = d.GetInt("enemy_intelligence_rate");
		enemyAgilityRate = d.GetInt("enemy_agility_rate");
		enemyDurationTime = d.GetInt("enemy_duration_time");
		shootEffectName = d.GetString("shoot_effect_name");
		targetEffectName = d.GetString("target_effect_name");
		targetEffectOffsetY = d.GetFloat("target_effect_offset_y");
		selfEffectName = d.GetString("self_effect_name");
		selfEffectOffsetY = d.GetFloat("self_effect_offset_y");
		seFileName = d.GetString("se_file_name");
	}
}

public class MasterSkillOffsetData
{
	public long id;
	public ConstData.SkillOffsetType type;
	public int baseX;
	public int baseY;
	/// <summary>Rows of cell offsets; rows may differ in length.</summary>
	public int[][] offsets = new int[0][];

	public MasterSkillOffsetData() {}

	public MasterSkillOffsetData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		type = (ConstData.SkillOffsetType)d.GetInt("type");
		baseX = d.GetInt("base_x");
		baseY = d.GetInt("base_y");
		// Through GetIntArray2, an offset beyond int range wraps rather than throwing. Rows keep
		// their own lengths, as the field comment says.
		offsets = MasterDataReader.GetIntArray2(d, "offsets");
	}
}
