/*
 * Holds the client-side copies of the player's state: the profile, medals, items, parties,
 * formations, presents, quest and drama records. Classes are filled from reply dictionaries in one
 * of two ways. JsonFields overwrites a field only when its key is present, so Deserialize can lay
 * a partial reply over an existing object. Direct Get calls set every field. UserMedalData links
 * to the master tables after reading and stores learned abilities as bit words. IsLearnedAbility
 * reads those bits, GetUserAbilities turns them into a list, and that list feeds GetSkillIds and
 * UpdateAbilityParameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

// The player's data. Constructors and Deserialize take the Dictionary<string, object> of a server
// reply, keyed by the snake_case of the field names (staminaMax -> "stamina_max"). The classes are
// also written to the local backup with XmlSerializer, so each has a public parameterless
// constructor and the links into the master tables are [XmlIgnore] (put back on restore).

/// <summary>Update-only reads: a key that is absent leaves the field as it is.</summary>
static class JsonFields
{
	/// <summary>
	/// Each overload checks ContainsKey first, so a reply that omits a key keeps the current value
	/// rather than resetting it to a default.
	/// </summary>
	public static void Read(Dictionary<string, object> d, string key, ref int field) { if (d.ContainsKey(key)) field = d.GetInt(key); }
	public static void Read(Dictionary<string, object> d, string key, ref long field) { if (d.ContainsKey(key)) field = d.GetLong(key); }
	public static void Read(Dictionary<string, object> d, string key, ref bool field) { if (d.ContainsKey(key)) field = d.GetBool(key); }
	public static void Read(Dictionary<string, object> d, string key, ref string field) { if (d.ContainsKey(key)) field = d.GetString(key); }

	public static void Read(Dictionary<string, object> d, string key, ref DateTime field)
	{
		// There is no ContainsKey check here; a null or empty string leaves the field unchanged,
		// so a cleared date in a reply never resets it.
		string s = d.GetString(key);
		if (!string.IsNullOrEmpty(s)) field = ParseDateTime(s);
	}

	/// <summary>"yyyy-MM-dd HH:mm:ss", ISO 8601 or "yyyyMMddHHmmss".</summary>
	public static DateTime ParseDateTime(string s)
	{
		DateTime t;
		// The compact 14-digit form is tried first; any other string goes to DateTime.Parse, which
		// throws FormatException when it cannot read it.
		if (DateTime.TryParseExact(s, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t)) return t;
		return DateTime.Parse(s, CultureInfo.InvariantCulture);
	}
}

public class UserData
{
	public long id;
	public string identityKey;
	public string migrationKey;
	public string name;
	public string majoName;
	public string miruName;
	public int level;
	public int exp;
	public int gold;
	public int ring;
	public int paidPoint;
	public int stamina;
	public int staminaMax;
	/// <summary>When stamina is full again, "yyyyMMddHHmmss".</summary>
	public string staminaRecoverTime;
	public int battlePoint;
	public int battlePointMax;
	public int life;
	public int attack;
	public int defense;
	public int agility;
	public int intelligence;
	public int statusAddPoint;
	public long equipId;
	public int teamId;
	public int frinedPoint;
	public int friendMax;
	public int medalMax;
	public int itemMax;
	public DateTime lastLoginTime;

	public UserData() {}

	public UserData(Dictionary<string, object> d)
	{
		Deserialize(d);
	}

	/// <summary>Takes the keys the reply has; the others keep their values.</summary>
	public void Deserialize(Dictionary<string, object> d)
	{
		// Every read goes through JsonFields, so a reply carrying only "gold" and "stamina"
		// updates just those two fields of an existing UserData.
		JsonFields.Read(d, "id", ref id);
		JsonFields.Read(d, "identity_key", ref identityKey);
		JsonFields.Read(d, "migration_key", ref migrationKey);
		JsonFields.Read(d, "name", ref name);
		JsonFields.Read(d, "majo_name", ref majoName);
		JsonFields.Read(d, "miru_name", ref miruName);
		JsonFields.Read(d, "level", ref level);
		JsonFields.Read(d, "exp", ref exp);
		JsonFields.Read(d, "gold", ref gold);
		JsonFields.Read(d, "ring", ref ring);
		JsonFields.Read(d, "paid_point", ref paidPoint);
		JsonFields.Read(d, "stamina", ref stamina);
		JsonFields.Read(d, "stamina_max", ref staminaMax);
		JsonFields.Read(d, "stamina_recover_time", ref staminaRecoverTime);
		JsonFields.Read(d, "battle_point", ref battlePoint);
		JsonFields.Read(d, "battle_point_max", ref battlePointMax);
		JsonFields.Read(d, "life", ref life);
		JsonFields.Read(d, "attack", ref attack);
		JsonFields.Read(d, "defense", ref defense);
		JsonFields.Read(d, "agility", ref agility);
		JsonFields.Read(d, "intelligence", ref intelligence);
		JsonFields.Read(d, "status_add_point", ref statusAddPoint);
		JsonFields.Read(d, "equip_id", ref equipId);
		JsonFields.Read(d, "team_id", ref teamId);
		JsonFields.Read(d, "frined_point", ref frinedPoint);
		JsonFields.Read(d, "friend_max", ref friendMax);
		JsonFields.Read(d, "medal_max", ref medalMax);
		JsonFields.Read(d, "item_max", ref itemMax);
		JsonFields.Read(d, "last_login_time", ref lastLoginTime);
	}

	/// <summary>
	/// Copies every field one by one; the string fields share their references, which is harmless
	/// because strings are immutable.
	/// </summary>
	public void CopyTo(UserData to)
	{
		to.id = id;
		to.identityKey = identityKey;
		to.migrationKey = migrationKey;
		to.name = name;
		to.majoName = majoName;
		to.miruName = miruName;
		to.level = level;
		to.exp = exp;
		to.gold = gold;
		to.ring = ring;
		to.paidPoint = paidPoint;
		to.stamina = stamina;
		to.staminaMax = staminaMax;
		to.staminaRecoverTime = staminaRecoverTime;
		to.battlePoint = battlePoint;
		to.battlePointMax = battlePointMax;
		to.life = life;
		to.attack = attack;
		to.defense = defense;
		to.agility = agility;
		to.intelligence = intelligence;
		to.statusAddPoint = statusAddPoint;
		to.equipId = equipId;
		to.teamId = teamId;
		to.frinedPoint = frinedPoint;
		to.friendMax = friendMax;
		to.medalMax = medalMax;
		to.itemMax = itemMax;
		to.lastLoginTime = lastLoginTime;
	}
}

public class UserMedalData
{
	public long id;
	public long masterMedalId;
	public int level = 1;
	public int exp;
	/// <summary>Rank, 1 to ConstData.RANK_LIMIT_MAX.</summary>
	public int rarity = 1;
	public int uniteCount;
	/// <summary>The master skill id used in battle; 0 for none.</summary>
	public long currentSkillId;
	public int abilityPoint;
	public int disposalPrice;
	public int life;
	public int attack;
	public int defense;
	public int agility;
	public int intelligence;
	public int uniteLife;
	public int uniteAttack;
	public int uniteDefense;
	public int uniteAgility;
	public int uniteIntelligence;
	public int abilityLife;
	public int abilityAttack;
	public int abilityDefense;
	public int abilityAgility;
	public int abilityIntelligence;
	/// <summary>
	/// Learned flags: [rank][group index][ability index >> 5], bit (ability index &amp; 31), as
	/// LearnAbility sends them.
	/// </summary>
	public uint[][][] learnedAbilities = new uint[0][][];
	/// <summary>
	/// These links are null after a parameterless construction and are set only by Deserialize or
	/// the new-medal constructor.
	/// </summary>
	[XmlIgnore] public MasterMedalData masterMedal;
	[XmlIgnore] public MasterMonsterData masterMonster;

	public UserMedalData() {}

	public UserMedalData(Dictionary<string, object> d, Dictionary<long, MasterMedalData> masterMedals, Dictionary<long, MasterMonsterData> masterMonsters)
	{
		Deserialize(d, masterMedals, masterMonsters);
	}

	/// <summary>A new medal of the given master medal: level 1, rank 1, nothing learned.</summary>
	public UserMedalData(long id, MasterMedalData masterMedal, Dictionary<long, MasterMonsterData> masterMonsters, Dictionary<long, MasterAbilityGroupData> masterAbilityGroups)
	{
		this.id = id;
		this.masterMedal = masterMedal;
		masterMedalId = masterMedal.id;
		// The Dictionary indexer throws KeyNotFoundException when the master medal's monster id is
		// not in the table.
		masterMonster = masterMonsters[masterMedal.masterMonsterId];
		life = masterMedal.life;
		learnedAbilities = new uint[masterMedal.abilityGroups.Length][][];
		for (int rank = 0; rank < learnedAbilities.Length; rank++) {
			long[] groupIds = masterMedal.abilityGroups[rank];
			learnedAbilities[rank] = new uint[groupIds.Length][];
			for (int g = 0; g < groupIds.Length; g++) {
				MasterAbilityGroupData group;
				// An ability group id missing from the table counts as zero abilities, which gives
				// an empty word array for that slot.
				int count = masterAbilityGroups.TryGetValue(groupIds[g], out group) ? group.masterAbilityIds.Count : 0;
				// Rounds up to whole 32-bit words: 33 abilities need (33 + 31) / 32 = 2 words, 32
				// need 1, and 0 need none.
				learnedAbilities[rank][g] = new uint[(count + 31) / 32];
			}
		}
	}

	public int levelMax {
		// Clamps rarity into the table's index range. Rarity 0 or below reads index 0; a rarity
		// past the end reads the last entry.
		get { return ConstData.RANK_LEVEL_MAX_TABLE[Math.Min(Math.Max(rarity, 0), ConstData.RANK_LEVEL_MAX_TABLE.Length - 1)]; }
	}

	/// <summary>At the level cap of its rank and below the top rank.</summary>
	public bool isEnabledRankUp {
		// Both conditions must hold: a medal at the top rank is never offered a rank up, whatever
		// its level.
		get { return level >= levelMax && rarity < ConstData.RANK_LIMIT_MAX; }
	}

	/// <summary>Takes the keys the reply has and links the master medal and monster.</summary>
	public void Deserialize(Dictionary<string, object> d, Dictionary<long, MasterMedalData> masterMedals, Dictionary<long, MasterMonsterData> masterMonsters)
	{
		JsonFields.Read(d, "id", ref id);
		JsonFields.Read(d, "master_medal_id", ref masterMedalId);
		JsonFields.Read(d, "level", ref level);
		JsonFields.Read(d, "exp", ref exp);
		JsonFields.Read(d, "rarity", ref rarity);
		JsonFields.Read(d, "unite_count", ref uniteCount);
		JsonFields.Read(d, "current_skill_id", ref currentSkillId);
		JsonFields.Read(d, "ability_point", ref abilityPoint);
		JsonFields.Read(d, "disposal_price", ref disposalPrice);
		JsonFields.Read(d, "life", ref life);
		JsonFields.Read(d, "attack", ref attack);
		JsonFields.Read(d, "defense", ref defense);
		JsonFields.Read(d, "agility", ref agility);
		JsonFields.Read(d, "intelligence", ref intelligence);
		JsonFields.Read(d, "unite_life", ref uniteLife);
		JsonFields.Read(d, "unite_attack", ref uniteAttack);
		JsonFields.Read(d, "unite_defense", ref uniteDefense);
		JsonFields.Read(d, "unite_agility", ref uniteAgility);
		JsonFields.Read(d, "unite_intelligence", ref uniteIntelligence);
		JsonFields.Read(d, "ability_life", ref abilityLife);
		JsonFields.Read(d, "ability_attack", ref abilityAttack);
		JsonFields.Read(d, "ability_defense", ref abilityDefense);
		JsonFields.Read(d, "ability_agility", ref abilityAgility);
		JsonFields.Read(d, "ability_intelligence", ref abilityIntelligence);
		object v;
		// The whole array is replaced only when the key holds a list. A rank or group entry that
		// is not a list becomes an empty array; Convert.ToUInt32 throws OverflowException for a
		// negative or too-large number.
		if (d.TryGetValue("learned_abilities", out v) && v is IList<object>) {
			var ranks = (IList<object>)v;
			learnedAbilities = new uint[ranks.Count][][];
			for (int r = 0; r < ranks.Count; r++) {
				var groups = ranks[r] as IList<object> ?? new List<object>();
				learnedAbilities[r] = new uint[groups.Count][];
				for (int g = 0; g < groups.Count; g++) {
					var bits = groups[g] as IList<object> ?? new List<object>();
					learnedAbilities[r][g] = new uint[bits.Count];
					for (int i = 0; i < bits.Count; i++) learnedAbilities[r][g][i] = Convert.ToUInt32(bits[i]);
				}
			}
		}
		// The links are taken after the fields are read, so a reply without "master_medal_id"
		// relinks using the id already held. An unknown id throws KeyNotFoundException.
		masterMedal = masterMedals[masterMedalId];
		masterMonster = masterMonsters[masterMedal.masterMonsterId];
	}

	public bool IsLearnedAbility(int rank, int groupIndex, int index)
	{
		// An out-of-range rank, group or word reads as not learned, so arrays shorter than the
		// master's layout are tolerated.
		if (rank >= learnedAbilities.Length || groupIndex >= learnedAbilities[rank].Length) return false;
		uint[] bits = learnedAbilities[rank][groupIndex];
		if ((index >> 5) >= bits.Length) return false;
		// Example: index 37 reads word 37 >> 5 = 1 and tests bit 37 & 31 = 5, mask 0x20.
		return (bits[index >> 5] & (1u << (index & 31))) != 0;
	}

	/// <summary>The learned abilities, rank by rank, in group and ability order.</summary>
	public List<MasterAbilityData> GetUserAbilities(Dictionary<long, MasterAbilityGroupData> masterAbilityGroups, Dictionary<long, MasterAbilityData> masterAbilities)
	{
		var result = new List<MasterAbilityData>();
		// An unlinked medal (for example one restored from XML and not yet relinked) yields an
		// empty list.
		if (masterMedal == null) return result;
		for (int rank = 0; rank < masterMedal.abilityGroups.Length; rank++) {
			for (int g = 0; g < masterMedal.abilityGroups[rank].Length; g++) {
				MasterAbilityGroupData group;
				// The loop walks the master medal's layout, not learnedAbilities, so the rank and
				// group positions match the indexes IsLearnedAbility expects. Unknown group ids
				// are skipped.
				if (!masterAbilityGroups.TryGetValue(masterMedal.abilityGroups[rank][g], out group)) continue;
				for (int i = 0; i < group.masterAbilityIds.Count; i++) {
					MasterAbilityData ability;
					// Abilities flagged as learned but missing from the ability table are dropped
					// silently.
					if (IsLearnedAbility(rank, g, i) && masterAbilities.TryGetValue(group.masterAbilityIds[i], out ability)) {
						result.Add(ability);
					}
				}
			}
		}
		return result;
	}

	/// <summary>The master skill ids of the skill abilities among <paramref name="abilities"/>.</summary>
	public List<long> GetSkillIds(List<MasterAbilityData> abilities)
	{
		var result = new List<long>();
		foreach (MasterAbilityData ability in abilities) {
			// For a Skill-type ability, value holds the master skill id rather than an amount.
			if (ability.type == ConstData.AbilityType.Skill) result.Add(ability.value);
		}
		return result;
	}

	/// <summary>Recomputes the ability* bonuses: the *Up types add their value, the *RateUp types a percentage of the base stat.</summary>
	public void UpdateAbilityParameters(List<MasterAbilityData> abilities)
	{
		// The bonuses are zeroed first, so calling this again with the same list does not add them
		// twice.
		abilityLife = abilityAttack = abilityDefense = abilityAgility = abilityIntelligence = 0;
		foreach (MasterAbilityData a in abilities) {
			switch (a.type) {
			case ConstData.AbilityType.LifeUp: abilityLife += a.value; break;
			case ConstData.AbilityType.AttackUp: abilityAttack += a.value; break;
			case ConstData.AbilityType.DefenseUp: abilityDefense += a.value; break;
			case ConstData.AbilityType.IntelligenceUp: abilityIntelligence += a.value; break;
			case ConstData.AbilityType.AgilityUp: abilityAgility += a.value; break;
			// Rate bonuses use only the base stat, not the unite or other ability bonuses, and
			// integer division truncates. Life 255 with value 10 gives 2550 / 100 = 25. Types not
			// listed leave the bonuses unchanged.
			case ConstData.AbilityType.LifeRateUp: abilityLife += life * a.value / 100; break;
			case ConstData.AbilityType.AttackRateUp: abilityAttack += attack * a.value / 100; break;
			case ConstData.AbilityType.DefenseRateUp: abilityDefense += defense * a.value / 100; break;
			case ConstData.AbilityType.IntelligenceRateUp: abilityIntelligence += intelligence * a.value / 100; break;
			case ConstData.AbilityType.AgilityRateUp: abilityAgility += agility * a.value / 100; break;
			}
		}
	}
}

public class UserItemData
{
	public long masterItemId;
	public int amount;
	[XmlIgnore] public MasterItemData masterItem;

	public UserItemData() {}

	public UserItemData(Dictionary<string, object> d)
	{
		// This constructor reads the fields unconditionally and leaves masterItem null; the caller
		// has to link it.
		masterItemId = d.GetLong("master_item_id");
		amount = d.GetInt("amount");
	}

	public UserItemData(MasterItemData masterItem, int amount)
	{
		// The master item is linked immediately and its id copied, so the two always agree here.
		this.masterItem = masterItem;
		masterItemId = masterItem.id;
		this.amount = amount;
	}
}

/// <summary>A party: the main medal and three sub medals.</summary>
public class UserEquipData
{
	public long id;
	/// <summary>User medal ids: main, sub 1, sub 2, sub 3 (0 = empty).</summary>
	public long[] userMedalIds = new long[4];

	public UserEquipData() {}

	public UserEquipData(Dictionary<string, object> d)
	{
		Deserialize(d);
	}

	/// <summary>Keys "id", "main_medal_id", "sub_medal_1_id".."sub_medal_3_id", as QuestEquip.Post sends them.</summary>
	public void Deserialize(Dictionary<string, object> d)
	{
		JsonFields.Read(d, "id", ref id);
		// Passing an array element by ref lets JsonFields write straight into the slot; a missing
		// key leaves that slot's id unchanged.
		JsonFields.Read(d, "main_medal_id", ref userMedalIds[0]);
		JsonFields.Read(d, "sub_medal_1_id", ref userMedalIds[1]);
		JsonFields.Read(d, "sub_medal_2_id", ref userMedalIds[2]);
		JsonFields.Read(d, "sub_medal_3_id", ref userMedalIds[3]);
	}
}

public class UserFormationData
{
	public long id;
	public string name;
	public int[,] effective = new int[3, 3];
	public int[,] effectiveValue = new int[3, 3];

	public UserFormationData() {}

	public UserFormationData(Dictionary<string, object> d)
	{
		Deserialize(d);
	}

	public void Deserialize(Dictionary<string, object> d)
	{
		// Unlike the JsonFields readers, every field is overwritten, and GetIntMatrix replaces the
		// 3 x 3 default arrays.
		id = d.GetLong("id");
		name = d.GetString("name");
		effective = d.GetIntMatrix("effective");
		effectiveValue = d.GetIntMatrix("effective_value");
	}
}

public class UserFriendData
{
	public UserData userData = new UserData();
	/// <summary>The friend's party: main and three sub medals.</summary>
	public UserMedalData[] userMedals = new UserMedalData[4];

	public UserFriendData() {}
}

public class UserPresentData
{
	public long id;
	public ConstData.PresentType type;
	public int amount;
	public long medalId;
	public long itemId;
	public string description;
	public DateTime dateTime;

	public UserPresentData() {}

	public UserPresentData(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		type = (ConstData.PresentType)d.GetInt("type");
		amount = d.GetInt("amount");
		medalId = d.GetLong("medal_id");
		itemId = d.GetLong("item_id");
		description = d.GetString("description");
		// Read through JsonFields, so a missing or empty date leaves default(DateTime).
		JsonFields.Read(d, "date_time", ref dateTime);
	}

	/// <summary>For a medal or item present <paramref name="value"/> is its master id (one of it); otherwise the amount.</summary>
	public UserPresentData(int id, ConstData.PresentType type, int value, string description, DateTime dateTime)
	{
		this.id = id;
		this.type = type;
		this.description = description;
		this.dateTime = dateTime;
		// Example: Medal with value 1001 gives medalId 1001 and amount 1; a Gold present with
		// value 500 gives amount 500 and no ids.
		amount = value;
		if (type == ConstData.PresentType.Medal) {
			medalId = value;
			amount = 1;
		} else if (type == ConstData.PresentType.Item) {
			itemId = value;
			amount = 1;
		}
	}
}

/// <summary>An area where a rank-up material drops.</summary>
public class UserAreaMaterialData
{
	public long id;
	public string name;

	public UserAreaMaterialData() {}

	public void Deserialize(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
		name = d.GetString("name");
	}
}

/// <summary>What a fusion (unite) gave a medal: the new totals and the amounts added.</summary>
public class UniteData
{
	public int uniteCount;
	public int uniteCountAdd;
	public int life;
	public int lifeAdd;
	public int attack;
	public int attackAdd;
	public int defense;
	public int defenseAdd;
	public int agility;
	public int agilityAdd;
	public int intelligence;
	public int intelligenceAdd;

	public UniteData() {}

	public UniteData(Dictionary<string, object> d)
	{
		Deserialize(d);
	}

	public void Deserialize(Dictionary<string, object> d)
	{
		uniteCount = d.GetInt("unite_count");
		uniteCountAdd = d.GetInt("unite_count_add");
		life = d.GetInt("life");
		lifeAdd = d.GetInt("life_add");
		attack = d.GetInt("attack");
		attackAdd = d.GetInt("attack_add");
		defense = d.GetInt("defense");
		defenseAdd = d.GetInt("defense_add");
		agility = d.GetInt("agility");
		agilityAdd = d.GetInt("agility_add");
		intelligence = d.GetInt("intelligence");
		intelligenceAdd = d.GetInt("intelligence_add");
	}
}

/// <summary>A gacha on offer.</summary>
public class GachaHost
{
	public long id;

	public GachaHost() {}

	public GachaHost(Dictionary<string, object> d)
	{
		id = d.GetLong("id");
	}
}

/// <summary>A member of the quest party: the player with a main medal and up to three sub medals.</summary>
public class QuestMemberData
{
	public int id;
	public int position;
	public UserData userData;
	public long[] userMedalIds = new long[4];
	[XmlIgnore] public UserMedalData[] userMedals = new UserMedalData[4];

	public QuestMemberData() {}

	public QuestMemberData(int id, UserData userData, UserMedalData mainMedal, int position, UserMedalData subMedal1, UserMedalData subMedal2, UserMedalData subMedal3)
	{
		this.id = id;
		this.userData = userData;
		this.position = position;
		// The parameter named userMedals is not the field here; the field is replaced by a new
		// four-slot array.
		userMedals = new UserMedalData[] { mainMedal, subMedal1, subMedal2, subMedal3 };
		for (int i = 0; i < userMedals.Length; i++) {
			// An empty slot is stored as id 0 so the saved ids line up with the slots.
			userMedalIds[i] = userMedals[i] == null ? 0 : userMedals[i].id;
		}
	}

	/// <summary>A saved member, linked again to the current user medals (an id not found gives null).</summary>
	public QuestMemberData(QuestMemberData saved, Dictionary<long, UserMedalData> userMedals)
	{
		id = saved.id;
		userData = saved.userData;
		position = saved.position;
		// Copies at most four slots, or fewer if the saved array is shorter; the remaining slots
		// keep id 0 and null.
		for (int i = 0; i < userMedalIds.Length && i < saved.userMedalIds.Length; i++) {
			userMedalIds[i] = saved.userMedalIds[i];
			UserMedalData medal;
			// TryGetValue sets medal to null when the id is not found, so a medal that has since
			// left the player's collection leaves a null slot.
			userMedals.TryGetValue(userMedalIds[i], out medal);
			// The field needs this. because the userMedals parameter hides it.
			this.userMedals[i] = medal;
		}
	}
}

/// <summary>The player's record of one quest. Built from a quest-list entry, whose "id" is the quest id.</summary>
public class QuestRecordData
{
	public long questId;
	public int playCount;
	/// <summary>Best rating, 0 to 3 stars.</summary>
	public int evaluation;
	public bool isClear;

	public QuestRecordData() {}

	public QuestRecordData(Dictionary<string, object> d)
	{
		questId = d.GetLong("id");
		playCount = d.GetInt("play_count");
		evaluation = d.GetInt("evaluation");
		// Without "is_clear" a record counts as cleared when it has any stars, for example an
		// evaluation of 2 gives true, and 0 gives false.
		isClear = d.ContainsKey("is_clear") ? d.GetBool("is_clear") : evaluation > 0;
	}
}

/// <summary>A drama script the player has read.</summary>
public class DramaRecordData
{
	public string fileName;
	public int readCount;

	public DramaRecordData() {}
}
