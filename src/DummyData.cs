/*
 * Loads master-data tables from CSV text assets under Resources/Dummies, and builds or restores
 * the player's data. Each master loader loads one TextAsset and parses it with CSV<T>, adding
 * per-column converters where a cell holds JSON or a comma list. It then adds the rows to a
 * dictionary or list the caller passes in, and some loaders first parse Temp rows and merge
 * several rows into one record. Create methods for player data fill in fixed starting values,
 * while Restore methods put backup objects back into the live collections and re-link their master
 * records by id. Master tables must be loaded before player data is built or restored, and
 * CreateMasterQuests must run before CreateMasterAreas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public static class DummyData
{
	/// <summary>
	/// One CSV row per recipe material; CreateMasterMedalRecipes merges the rows that share
	/// masterMedalId into a single recipe.
	/// </summary>
	public class TempMedalRecipe
	{
		public long id;
		public long masterMedalId;
		public long masterItemId;
		public int requiredNum;
		public int successRate;
	}

	/// <summary>
	/// One CSV row per medal and target rarity, with up to five consumable slots; a slot whose id
	/// is 0 or whose amount is not positive is skipped.
	/// </summary>
	public class TempMedalRankUp
	{
		public long id;
		public long medal_id;
		public int to_rarity;
		public long consumable_1_id;
		public int amount_consumable_1;
		public long consumable_2_id;
		public int amount_consumable_2;
		public long consumable_3_id;
		public int amount_consumable_3;
		public long consumable_4_id;
		public int amount_consumable_4;
		public long consumable_5_id;
		public int amount_consumable_5;
	}

	/// <summary>
	/// One CSV row per ability in a group; order decides where the ability sits in the group's
	/// list.
	/// </summary>
	public class TempAbilityGroup
	{
		public long id;
		public long groupId;
		public int order;
		public string name;
		public long abilityMasterId;
	}

	/// <summary>
	/// One CSV row per candidate enemy group at a quest stage; order is 1-based and becomes the
	/// stage index.
	/// </summary>
	public class TempStage
	{
		public long id;
		public long questId;
		public int order;
		public long enemyGroupId;
		public int rate;
		public string fieldFileName;
	}

	/// <summary>
	/// One CSV row per enemy in a group; rows are appended to the group in file order.
	/// </summary>
	public class TempEnemyGroup
	{
		public long id;
		public long groupId;
		public long enemyId;
		public int position;
	}

	/// <summary>
	/// Same layout as TempStage, but grouped by conquestId for CreateMasterRaids.
	/// </summary>
	public class TempRaidStage
	{
		public long id;
		public long conquestId;
		public int order;
		public long enemyGroupId;
		public int rate;
		public string fieldFileName;
	}

	/// <summary>
	/// ダミーのマスターパーチェスデータを生成する
	/// </summary>
	/// <param name="masterPurchases">マスターパーチェスデータリスト</param>
	public static void CreateMasterPurchases(List<MasterPurchaseData> masterPurchases)
	{
		// The asset must exist; Resources.Load returns null for a missing path, and reading
		// ta.text would then throw.
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterPurchaseData");

		CSV<MasterPurchaseData> csv = new CSV<MasterPurchaseData>();
		List<MasterPurchaseData> list = csv.Deserialize(ta.text);
		foreach(MasterPurchaseData masterPurchase in list) {
			masterPurchases.Add(masterPurchase);
		}
	}

	/// <summary>
	/// ダミーのマスターモンスターデータを生成する
	/// </summary>
	/// <param name="masterMonsters">マスターモンスターデータリスト</param>
	public static void CreateMasterMonsters(Dictionary<long, MasterMonsterData> masterMonsters)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterMonsterData");

		CSV<MasterMonsterData> csv = new CSV<MasterMonsterData>();
		List<MasterMonsterData> list = csv.Deserialize(ta.text);
		foreach(MasterMonsterData masterMonster in list) {
			// Dictionary.Add throws ArgumentException on a repeated id, so the CSV ids must be
			// unique and the dictionary must not already hold them.
			masterMonsters.Add(masterMonster.id, masterMonster);
		}
	}

	/// <summary>
	/// ダミーのマスターメダルデータを生成する
	/// </summary>
	/// <param name="masterMedals">マスターメダルデータリスト</param>
	public static void CreateMasterMedals(Dictionary<long, MasterMedalData> masterMedals)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterMedalData");

		CSV<MasterMedalData> csv = new CSV<MasterMedalData>();
		// The abilityGroups cell is a JSON array of arrays. MiniJSON returns arrays as IList and
		// integers as long, so each element is cast straight to long; for example, a cell like
		// [[1,2],[3]] gives a jagged array of lengths 2 and 1.
		csv.converters.Add("abilityGroups", (MasterMedalData obj, string value) => {
			IList groups = (IList)Json.Deserialize(value);
			obj.abilityGroups = new long[groups.Count][];
			for(int i=0; i<groups.Count; i++) {
				IList list2 = (IList)groups[i];
				obj.abilityGroups[i] = new long[list2.Count];
				for(int j=0; j<list2.Count; j++) {
					obj.abilityGroups[i][j] = (long)list2[j];
				}
			}
		});
		List<MasterMedalData> list = csv.Deserialize(ta.text);
		foreach(MasterMedalData masterMedal in list) {
			masterMedals.Add(masterMedal.id, masterMedal);
		}
	}

	/// <summary>
	/// ダミーのマスターメダルレシピデータを生成する
	/// </summary>
	/// <param name="masterMedalRecipes">マスターメダルレシピデータリスト</param>
	public static void CreateMasterMedalRecipes(Dictionary<long, MasterMedalRecipeData> masterMedalRecipes)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterMedalRecipeData");

		CSV<TempMedalRecipe> csv = new CSV<TempMedalRecipe>();
		List<TempMedalRecipe> list = csv.Deserialize(ta.text);
		// Recipes are keyed by masterMedalId, not by row id. Only the first row for a medal sets
		// id and successRate, and later rows for that medal add materials only. For example, rows
		// (medal 5, item 20, 3) and (medal 5, item 21, 1) give one recipe with materials
		// [(20,3),(21,1)].
		foreach(TempMedalRecipe list_item in list) {
			MasterMedalRecipeData masterMedalRecipe;
			if(masterMedalRecipes.TryGetValue(list_item.masterMedalId, out masterMedalRecipe)) {
				masterMedalRecipe.materials.Add(new KeyValuePair<long, int>(list_item.masterItemId, list_item.requiredNum));
			} else {
				masterMedalRecipe = new MasterMedalRecipeData();
				masterMedalRecipe.id = list_item.id;
				masterMedalRecipe.masterMedalId = list_item.masterMedalId;
				masterMedalRecipe.successRate = list_item.successRate;
				masterMedalRecipe.materials = new List<KeyValuePair<long, int>>() {
					new KeyValuePair<long, int>(list_item.masterItemId, list_item.requiredNum)
				};
				masterMedalRecipes.Add(masterMedalRecipe.masterMedalId, masterMedalRecipe);
			}
		}
	}

	public static void CreateMasterMedalRankUp(Dictionary<long, MasterMedalRankUpData> masterMedalRankUps)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterMedalRankUpData");

		CSV<TempMedalRankUp> csv = new CSV<TempMedalRankUp>();
		List<TempMedalRankUp> list = csv.Deserialize(ta.text);
		// Rank-up data is keyed by medal_id. Each row fills the material list for one target
		// rarity, and rows that repeat a rarity add to the same list.
		foreach(TempMedalRankUp rankUp in list) {
			MasterMedalRankUpData masterMedalRankUp;
			if(!masterMedalRankUps.TryGetValue(rankUp.medal_id, out masterMedalRankUp)) {
				masterMedalRankUp = new MasterMedalRankUpData();
				masterMedalRankUp.id = rankUp.id;
				masterMedalRankUp.masterMedalId = rankUp.medal_id;
				// Seven slots indexed by to_rarity, so to_rarity must be between 0 and 6. A rarity
				// that no row names stays null.
				masterMedalRankUp.materials = new List<KeyValuePair<long, int>>[7];
				masterMedalRankUps.Add(masterMedalRankUp.masterMedalId, masterMedalRankUp);
			}

			// An existing list for this rarity is reused, so a second row for the same medal and
			// rarity adds to it rather than replacing it.
			List<KeyValuePair<long, int>> materials = masterMedalRankUp.materials[rankUp.to_rarity];
			if(materials == null) {
				materials = new List<KeyValuePair<long, int>>();
			}

			// For example, consumable_1 = (100, 2) with consumable_2_id = 0 adds only (100,2); the
			// second slot is skipped.
			if(rankUp.consumable_1_id != 0 && rankUp.amount_consumable_1 > 0) {
				materials.Add(new KeyValuePair<long, int>(rankUp.consumable_1_id, rankUp.amount_consumable_1));
			}

			if(rankUp.consumable_2_id != 0 && rankUp.amount_consumable_2 > 0) {
				materials.Add(new KeyValuePair<long, int>(rankUp.consumable_2_id, rankUp.amount_consumable_2));
			}

			if(rankUp.consumable_3_id != 0 && rankUp.amount_consumable_3 > 0) {
				materials.Add(new KeyValuePair<long, int>(rankUp.consumable_3_id, rankUp.amount_consumable_3));
			}

			if(rankUp.consumable_4_id != 0 && rankUp.amount_consumable_4 > 0) {
				materials.Add(new KeyValuePair<long, int>(rankUp.consumable_4_id, rankUp.amount_consumable_4));
			}

			if(rankUp.consumable_5_id != 0 && rankUp.amount_consumable_5 > 0) {
				materials.Add(new KeyValuePair<long, int>(rankUp.consumable_5_id, rankUp.amount_consumable_5));
			}

			// A new list is stored only if at least one slot was valid, so a rarity whose rows all
			// have empty slots stays null, not an empty list.
			if(materials.Count > 0) {
				masterMedalRankUp.materials[rankUp.to_rarity] = materials;
			}
		}
	}

	/// <summary>
	/// ダミーのマスタースキルデータを生成する
	/// </summary>
	/// <param name="masterSkills">マスタースキルデータリスト</param>
	public static void CreateMasterSkills(Dictionary<long, MasterSkillData> masterSkills)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterSkillData");

		CSV<MasterSkillData> csv = new CSV<MasterSkillData>();
		List<MasterSkillData> list = csv.Deserialize(ta.text);
		foreach(MasterSkillData masterSkill in list) {
			masterSkills.Add(masterSkill.id, masterSkill);
		}
	}

	/// <summary>
	/// ダミーのマスターオフセットデータを生成する
	/// </summary>
	/// <param name="masterSkillOffsets">マスターオフセットデータリスト</param>
	public static void CreateMasterSkillOffsets(Dictionary<long, MasterSkillOffsetData> masterSkillOffsets)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterSkillOffset");

		CSV<MasterSkillOffsetData> csv = new CSV<MasterSkillOffsetData>();
		// The base cell is a JSON array whose first two integers become baseX and baseY; MiniJSON
		// yields long, so each value is cast to long and then narrowed to int.
		csv.converters.Add("base", (MasterSkillOffsetData obj, string value) => {
			IList values = (IList)Json.Deserialize(value);
			obj.baseX = (int)((long)values[0]);
			obj.baseY = (int)((long)values[1]);
		});
		// The offsets cell is a JSON array of integer arrays, converted element by element into a
		// jagged int array with the same shape.
		csv.converters.Add("offsets", (MasterSkillOffsetData obj, string value) => {
			IList values = (IList)Json.Deserialize(value);
			obj.offsets = new int[values.Count][];
			for(int i=0; i<values.Count; i++) {
				IList list2 = (IList)values[i];
				obj.offsets[i] = new int[list2.Count];
				for(int j=0; j<list2.Count; j++) {
					obj.offsets[i][j] = (int)((long)list2[j]);
				}
			}
		});
		List<MasterSkillOffsetData> list = csv.Deserialize(ta.text);
		foreach(MasterSkillOffsetData masterSkillOffset in list) {
			masterSkillOffsets.Add(masterSkillOffset.id, masterSkillOffset);
		}
	}

	/// <summary>
	/// ダミーのマスターアビリティデータを生成する
	/// </summary>
	/// <param name="masterAbilities">マスターアビリティデータリスト</param>
	public static void CreateMasterAbilities(Dictionary<long, MasterAbilityData> masterAbilities)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterAbilityData");

		CSV<MasterAbilityData> csv = new CSV<MasterAbilityData>();
		List<MasterAbilityData> list = csv.Deserialize(ta.text);
		foreach(MasterAbilityData masterAbility in list) {
			masterAbilities.Add(masterAbility.id, masterAbility);
		}
	}

	/// <summary>
	/// ダミーのマスターアビリティグループデータを生成する
	/// Uses: Resources/Dummies/MasterAbilityGroupData
	/// </summary>
	/// <param name="masterAbilityGroups">マスターアビリティグループデータリスト</param>
	public static void CreateMasterAbilityGroups(Dictionary<long, MasterAbilityGroupData> masterAbilityGroups)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterAbilityGroupData");
		CSV<TempAbilityGroup> csv = new CSV<TempAbilityGroup>();
		List<TempAbilityGroup> list = csv.Deserialize(ta.text);
		// Rows are sorted by order before grouping, so each group's masterAbilityIds follow
		// ascending order and the group name comes from its lowest-order row. Subtracting is a
		// valid comparer as long as the difference fits in an int.
		list.Sort((TempAbilityGroup a, TempAbilityGroup b) => { return a.order - b.order; });

		foreach(TempAbilityGroup temp in list) {
			MasterAbilityGroupData g;
			// Groups are keyed by groupId; rows after the first for a group only append their
			// ability id, and their name is ignored.
			if(masterAbilityGroups.TryGetValue(temp.groupId, out g)) {
				g.masterAbilityIds.Add(temp.abilityMasterId);
			} else {
				g = new MasterAbilityGroupData();
				g.id = temp.groupId;
				g.name = temp.name;
				g.masterAbilityIds = new List<long>() {
					temp.abilityMasterId
				};
				masterAbilityGroups.Add(g.id, g);
			}
		}
	}
	
	/// <summary>
	/// ダミーのマスターアイテムデータを生成する
	/// </summary>
	/// <param name="masterItems">マスターアイテムデータリスト</param>
	public static void CreateMasterItems(Dictionary<long, MasterItemData> masterItems)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterItemData");

		CSV<MasterItemData> csv = new CSV<MasterItemData>();
		List<MasterItemData> list = csv.Deserialize(ta.text);
		foreach(MasterItemData masterItem in list) {
			masterItems.Add(masterItem.id, masterItem);
		}
	}

	/// <summary>
	/// ダミーのマスターエリアデータを生成する
	/// </summary>
	/// <param name="masterAreas">マスターエリアデータリスト</param>
	/// <param name="masterQuests">マスタークエストデータリスト</param>
	public static void CreateMasterAreas(Dictionary<long, MasterAreaData> masterAreas, Dictionary<long, MasterQuestData> masterQuests)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterAreaData");

		CSV<MasterAreaData> csv = new CSV<MasterAreaData>();
		List<MasterAreaData> list = csv.Deserialize(ta.text);
		// The quests are copied out of masterQuests, so that dictionary must already be filled by
		// CreateMasterQuests. Otherwise every area gets an empty quest list.
		List<MasterQuestData> listQ = new List<MasterQuestData>(masterQuests.Values);
		// Sorting once here, before the loop, means each area's FindAll result is already in
		// ascending beforeQuestId order, since FindAll keeps list order.
		listQ.Sort((MasterQuestData a, MasterQuestData b) => {
			return a.beforeQuestId - b.beforeQuestId;
		});
		foreach(MasterAreaData masterArea in list) {
			var data = masterArea;
			// Captures data, not the loop variable, so the lambda compares against this area's id;
			// each area gets its own new list.
			data.masterQuests = listQ.FindAll((MasterQuestData quest) => {
				return quest.areaId == data.id;
			});
			masterAreas.Add(data.id, data);
		}
	}

	/// <summary>
	/// ダミーのマスタークエストデータを生成する
	/// </summary>
	/// <param name="masterQuests">マスタークエストデータリスト</param>
	public static void CreateMasterQuests(Dictionary<long, MasterQuestData> masterQuests)
	{
		// マスターエネミーグループデータ
		var enemyDic = new Dictionary<long, List<List<KeyValuePair<long, int>>>>();
		// マスターフィールドファイル名リスト
		var fileDic = new Dictionary<long, List<List<string>>>();
		// First pass: stage rows are grouped per quest into per-stage lists of (enemyGroupId,
		// rate) and field file names. The second pass copies these into the matching quest
		// records.
		TextAsset taStage = (TextAsset)Resources.Load("Dummies/MasterQuestStagesData");
		CSV<TempStage> csvStage = new CSV<TempStage>();
		List<TempStage> listStage = csvStage.Deserialize(taStage.text);
		foreach(TempStage stage in listStage) {
			List<List<KeyValuePair<long, int>>> enemies;
			if(!enemyDic.TryGetValue(stage.questId, out enemies)) {
				enemies = new List<List<KeyValuePair<long, int>>>();
				enemyDic.Add(stage.questId, enemies);
			}

			List<List<string>> files;
			if(!fileDic.TryGetValue(stage.questId, out files)) {
				files = new List<List<string>>();
				fileDic.Add(stage.questId, files);
			}

			// order is 1-based, so it must be at least 1. The while loops pad with empty lists so
			// a stage index can be reached even if earlier orders are missing. For example, rows
			// with order 1, 1 and 3 give three slots: slot 0 holds two pairs, slot 1 is empty and
			// slot 2 holds one pair.
			int id = stage.order - 1;
			while(id >= enemies.Count) {
				enemies.Add(new List<KeyValuePair<long, int>>());
			}
			enemies[id].Add(new KeyValuePair<long, int>(stage.enemyGroupId, stage.rate));

			while(id >= files.Count) {
				files.Add(new List<string>());
			}
			// The file list for a stage is filled in step with the enemy list, so
			// fieldFileNames[i][k] comes from the same row as groupIds[i][k].
			files[id].Add(stage.fieldFileName);
		}

		TextAsset taQuest = (TextAsset)Resources.Load("Dummies/MasterQuestData");

		CSV<MasterQuestData> csvQuest = new CSV<MasterQuestData>();
		// memberIds is a plain comma list, not JSON. A piece that fails long.TryParse becomes 0,
		// since TryParse sets its out value to zero when it fails.
		csvQuest.converters.Add("memberIds", (MasterQuestData obj, string value) => {
			string[] values = value.Split(',');
			int length = values.Length;
			obj.memberIds = new long[length];
			for(int i=0; i<length; i++) {
				long.TryParse(values[i], out obj.memberIds[i]);
			}
		});
		List<MasterQuestData> list = csvQuest.Deserialize(taQuest.text);
		foreach(MasterQuestData masterQuest in list) {
			List<List<KeyValuePair<long, int>>> enemies;
			// Quests with no stage rows skip this block and keep whatever groupIds and
			// fieldFileNames the CSV reader left in them.
			if(enemyDic.TryGetValue(masterQuest.id, out enemies)) {
				masterQuest.groupIds = new KeyValuePair<long, int>[enemies.Count][];
				for(int i=0; i<enemies.Count; i++) {
					masterQuest.groupIds[i] = enemies[i].ToArray();
				}
			}

			List<List<string>> files;
			if(fileDic.TryGetValue(masterQuest.id, out files)) {
				masterQuest.fieldFileNames = new string[files.Count][];
				for(int i=0; i<files.Count; i++) {
					masterQuest.fieldFileNames[i] = files[i].ToArray();
				}
			}

			masterQuests.Add(masterQuest.id, masterQuest);
		}
	}

	/// <summary>
	/// ダミーのマスターエネミーデータを生成する
	/// </summary>
	/// <param name="masterEnemies">マスターエネミーデータ</param>
	public static void CreateMasterEnemies(Dictionary<long, MasterEnemyData> masterEnemies)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterEnemyData");

		CSV<MasterEnemyData> csv = new CSV<MasterEnemyData>();
		// Both id columns are comma lists parsed the same way; a piece that does not parse is
		// stored as 0.
		csv.converters.Add("masterSkillIds", (MasterEnemyData obj, string value) => {
			string[] values = value.Split(',');
			int length = values.Length;
			obj.masterSkillIds = new long[length];
			for(int i=0; i<length; i++) {
				long.TryParse(values[i], out obj.masterSkillIds[i]);
			}
		});
		csv.converters.Add("masterAbilityIds", (MasterEnemyData obj, string value) => {
			string[] values = value.Split(',');
			int length = values.Length;
			obj.masterAbilityIds = new long[length];
			for(int i=0; i<length; i++) {
				long.TryParse(values[i], out obj.masterAbilityIds[i]);
			}
		});
		List<MasterEnemyData> list = csv.Deserialize(ta.text);
		foreach(MasterEnemyData masterEnemy in list) {
			masterEnemies.Add(masterEnemy.id, masterEnemy);
		}
	}

	/// <summary>
	/// ダミーのマスターエネミーグループデータを生成する
	/// </summary>
	/// <param name="masterEnemyGroups">マスターエネミーグループデータ</param>
	public static void CreateMasterEnemyGroups(Dictionary<long, MasterEnemyGroupData> masterEnemyGroups)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterEnemyGroupData");

		CSV<TempEnemyGroup> csv = new CSV<TempEnemyGroup>();
		List<TempEnemyGroup> list = csv.Deserialize(ta.text);
		foreach(TempEnemyGroup tmp in list) {
			MasterEnemyGroupData data;
			if(masterEnemyGroups.TryGetValue(tmp.groupId, out data)) {
				// Each later row for a group grows both arrays by one with a copy, so enemyIds and
				// positions stay the same length and keep CSV row order. Positions are widened
				// from int to long.
				var enemies = new long[data.enemyIds.Length + 1];
				var positions = new long[data.positions.Length + 1];
				data.enemyIds.CopyTo(enemies, 0);
				data.positions.CopyTo(positions, 0);
				enemies[data.enemyIds.Length] = tmp.enemyId;
				positions[data.positions.Length] = tmp.position;
				data.enemyIds = enemies;
				data.positions = positions;
			} else {
				// The first row for a groupId creates the group; its id is the groupId, not the
				// row id.
				data = new MasterEnemyGroupData();
				data.id = tmp.groupId;
				data.enemyIds = new long[] { tmp.enemyId };
				data.positions = new long[] { tmp.position };
				masterEnemyGroups.Add(data.id, data);
			}
		}
	}

	/// <summary>
	/// ダミーのマスターレイドデータを生成する
	/// </summary>
	/// <param name="masterRaids">マスターレイドデータ</param>
	public static void CreateMasterRaids(Dictionary<long, MasterRaidData> masterRaids)
	{
		// マスターエネミーグループデータ
		var enemyDic = new Dictionary<long, List<List<KeyValuePair<long, int>>>>();
		// マスターフィールドファイル名リスト
		var fileDic = new Dictionary<long, List<List<string>>>();
		// Same two-pass build as CreateMasterQuests, with stages grouped by conquestId and matched
		// to raid ids; order must likewise be at least 1.
		TextAsset taStage = (TextAsset)Resources.Load("Dummies/MasterRaidStagesData");
		CSV<TempRaidStage> csvStage = new CSV<TempRaidStage>();
		List<TempRaidStage> listStage = csvStage.Deserialize(taStage.text);
		foreach(TempRaidStage stage in listStage) {
			List<List<KeyValuePair<long, int>>> enemies;
			if(!enemyDic.TryGetValue(stage.conquestId, out enemies)) {
				enemies = new List<List<KeyValuePair<long, int>>>();
				enemyDic.Add(stage.conquestId, enemies);
			}

			List<List<string>> files;
			if(!fileDic.TryGetValue(stage.conquestId, out files)) {
				files = new List<List<string>>();
				fileDic.Add(stage.conquestId, files);
			}

			int id = stage.order - 1;
			while(id >= enemies.Count) {
				enemies.Add(new List<KeyValuePair<long, int>>());
			}
			enemies[id].Add(new KeyValuePair<long, int>(stage.enemyGroupId, stage.rate));

			while(id >= files.Count) {
				files.Add(new List<string>());
			}
			files[id].Add(stage.fieldFileName);
		}

		TextAsset taRaid = (TextAsset)Resources.Load("Dummies/MasterRaidsData");

		CSV<MasterRaidData> csvRaid = new CSV<MasterRaidData>();
		List<MasterRaidData> list = csvRaid.Deserialize(taRaid.text);
		foreach(MasterRaidData masterRaid in list) {
			List<List<KeyValuePair<long, int>>> enemies;
			// Raids without stage rows keep whatever groupIds and fieldFileNames the CSV reader
			// left in them.
			if(enemyDic.TryGetValue(masterRaid.id, out enemies)) {
				masterRaid.groupIds = new KeyValuePair<long, int>[enemies.Count][];
				for(int i=0; i<enemies.Count; i++) {
					masterRaid.groupIds[i] = enemies[i].ToArray();
				}
			}

			List<List<string>> files;
			if(fileDic.TryGetValue(masterRaid.id, out files)) {
				masterRaid.fieldFileNames = new string[files.Count][];
				for(int i=0; i<files.Count; i++) {
					masterRaid.fieldFileNames[i] = files[i].ToArray();
				}
			}

			masterRaids.Add(masterRaid.id, masterRaid);
		}
	}
	
	/// <summary>
	/// ダミーのマスターユーザーレベルアップデータを生成する
	/// </summary>
	/// <param name="masterUserLevelUps">マスターユーザーレベルアップデータリスト</param>
	public static void CreateMasterUserLevelUps(List<MasterUserLevelUpData> masterUserLevelUps)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterUserLevelUpData");

		CSV<MasterUserLevelUpData> csv = new CSV<MasterUserLevelUpData>();
		List<MasterUserLevelUpData> list = csv.Deserialize(ta.text);
		// The list is cleared, so unlike the dictionary loaders this method can be called again
		// without throwing.
		masterUserLevelUps.Clear();
		// A level 0, exp 0 entry is placed at index 0 ahead of the CSV rows, which follow from
		// index 1 in file order.
		MasterUserLevelUpData masterUserLevelUp = new MasterUserLevelUpData();
		masterUserLevelUp.level = 0;
		masterUserLevelUp.exp = 0;
		masterUserLevelUps.Add(masterUserLevelUp);
		foreach(MasterUserLevelUpData masterUserLevelUp2 in list) {
			masterUserLevelUps.Add(masterUserLevelUp2);
		}
	}

	/// <summary>
	/// ダミーのマスターメダルレベルアップデータを生成する
	/// </summary>
	/// <param name="masterMedalLevelUps">マスターメダルレベルアップデータリスト</param>
	public static void CreateMasterMedalLevelUps(List<MasterMedalLevelUpData> masterMedalLevelUps)
	{
		TextAsset ta = (TextAsset)Resources.Load("Dummies/MasterMedalLevelUpData");

		CSV<MasterMedalLevelUpData> csv = new CSV<MasterMedalLevelUpData>();
		List<MasterMedalLevelUpData> list = csv.Deserialize(ta.text);
		// Same layout as CreateMasterUserLevelUps: cleared, then a level 0 entry at index 0, then
		// the CSV rows.
		masterMedalLevelUps.Clear();
		MasterMedalLevelUpData masterMedalLevelUp = new MasterMedalLevelUpData();
		masterMedalLevelUp.level = 0;
		masterMedalLevelUp.exp = 0;
		masterMedalLevelUps.Add(masterMedalLevelUp);
		foreach(MasterMedalLevelUpData masterMedalLevelUp2 in list) {
			masterMedalLevelUps.Add(masterMedalLevelUp2);
		}
	}
	
	/// <summary>
	/// ダミーのユーザーデータを生成する
	/// </summary>
	/// <param name="userData">ユーザーデータ</param>
	public static void CreateUserData(UserData userData)
	{
		// The id comes from the current clock ticks, so each call produces a different id.
		userData.id = DateTime.Now.Ticks;
		userData.name = string.Empty;
		userData.level = 1;
		userData.exp = 0;
		userData.stamina = 100;
		userData.staminaMax = 100;
		userData.staminaRecoverTime = string.Empty;
		userData.battlePoint = 100;
		userData.battlePointMax = 100;
		userData.life = 0;
		userData.attack = 0;
		userData.intelligence = 0;
		userData.defense = 0;
		userData.agility = 0;
		userData.gold = 1000;
		userData.ring = 10;
		userData.paidPoint = 0;
		userData.friendMax = 99;
		userData.medalMax = 99;
		userData.itemMax = 99;
		userData.teamId = 0;
		userData.equipId = 1;
		userData.statusAddPoint = 1000;
		userData.frinedPoint = 1000;
		userData.lastLoginTime = DateTime.Now;
	}

	/// <summary>
	/// ダミーのユーザーデータを復元する
	/// </summary>
	/// <param name="userData">ユーザーデータ</param>
	/// <param name="backupData">バックアップデータ</param>
	public static void RestoreUserData(UserData userData, UserData backupData)
	{
		// Every field comes from the backup through CopyTo, and then lastLoginTime is overwritten
		// with the current time.
		backupData.CopyTo(userData);
		userData.lastLoginTime = DateTime.Now;
	}

	/// <summary>
	/// ダミーのプレイヤーデータを生成する：ユーザーメダル
	/// </summary>
	/// <param name="userMedals">ユーザーメダルデータリスト</param>
	public static void CreateUserMedals(Dictionary<long, UserMedalData> userMedals, Dictionary<long, MasterMedalData> masterMedals, Dictionary<long, MasterMonsterData> masterMonsters, Dictionary<long, MasterAbilityGroupData> masterAbilityGroups, List<MasterMedalLevelUpData> masterMedalLevelUps)
	{
		// Ids start at the current ticks and step by 100, so the medals made in one call have
		// distinct ids. One medal is made per master medal, in the dictionary's value order.
		long id = DateTime.Now.Ticks;
		foreach(MasterMedalData masterMedal in masterMedals.Values) {
			UserMedalData userMedal = new UserMedalData(id, masterMedal, masterMonsters, masterAbilityGroups);
			// Set after the constructor, so these values replace whatever UserMedalData set for
			// rarity and abilityPoint.
			userMedal.rarity = 1;
			userMedal.abilityPoint = 1000;
			id += 100L; // 仮　連番
			userMedals.Add(userMedal.id, userMedal);
		}
	}

	/// <summary>
	/// ダミーのプレイヤーデータを復元する：ユーザーメダル
	/// </summary>
	/// <param name="userMedals">ユーザーメダルデータリスト</param>
	public static void RestoreUserMedals(Dictionary<long, UserMedalData> userMedals, List<UserMedalData> backupData, Dictionary<long, MasterMedalData> masterMedals, Dictionary<long, MasterMonsterData> masterMonsters, Dictionary<long, MasterAbilityGroupData> masterAbilityGroups, Dictionary<long, MasterAbilityData> masterAbilities)
	{
		foreach(UserMedalData medal in backupData) {
			// Master links are looked up by id with the indexer, which throws KeyNotFoundException
			// if the master tables are not loaded or lack the id. The monster lookup depends on
			// masterMedal being set on the line before.
			medal.masterMedal = masterMedals[medal.masterMedalId];
			medal.masterMonster = masterMonsters[medal.masterMedal.masterMonsterId];
			// Ability parameters are rebuilt from the ability groups and abilities once both
			// master links are in place.
			medal.UpdateAbilityParameters(medal.GetUserAbilities(masterAbilityGroups, masterAbilities));
			userMedals.Add(medal.id, medal);
		}
	}

	/// <summary>
	/// ダミーのプレイヤーデータを生成する：ユーザーアイテム
	/// </summary>
	/// <param name="userItems">ユーザーアイテムデータリスト</param>
	public static void CreateUserItems(Dictionary<long, UserItemData> userItems, Dictionary<long, MasterItemData> masterItems)
	{
		// Each master item gets a user item with amount 20, keyed by the master item id, so there
		// is at most one entry per item.
		foreach(KeyValuePair<long, MasterItemData> kvp in masterItems) {
			UserItemData userItem = new UserItemData();
			userItem.masterItemId = kvp.Key;
			userItem.amount = 20;
			userItem.masterItem = masterItems[userItem.masterItemId];
			userItems.Add(userItem.masterItemId, userItem);
		}
	}

	/// <summary>
	/// ダミーのプレイヤーデータを復元する：ユーザーアイテム
	/// </summary>
	/// <param name="userItems">ユーザーアイテムデータリスト</param>
	public static void RestoreUserItems(Dictionary<long, UserItemData> userItems, List<UserItemData> backupData, Dictionary<long, MasterItemData> masterItems)
	{
		foreach(UserItemData item in backupData) {
			item.masterItem = masterItems[item.masterItemId];
			userItems.Add(item.masterItemId, item);
		}
	}

	/// <summary>
	/// ダミーのプレイヤーデータを生成する：ユーザー装備
	/// </summary>
	/// <param name="userEquips">ユーザー装備データリスト</param>
	public static void CreateUserEquips(List<UserEquipData> userEquips, Dictionary<long, UserMedalData> userMedals)
	{
		// userMedals must hold at least four medals, or list[i] throws
		// ArgumentOutOfRangeException. Medals are taken in the dictionary's value order.
		List<UserMedalData> list = new List<UserMedalData>(userMedals.Values);
		long id = DateTime.Now.Ticks;
		for(int i=0; i<4; i++) {
			UserEquipData userEquip = new UserEquipData();
			userEquip.id = id;
			// Only slot 0 is set; this relies on UserEquipData already having a userMedalIds array
			// with at least one slot.
			userEquip.userMedalIds[0] = list[i].id;
			id += 100L; // 仮　連番
			userEquips.Add(userEquip);
		}
	}

	/// <summary>
	/// ダミーのプレイヤーデータを復元する：ユーザー装備
	/// </summary>
	/// <param name="userEquips">ユーザー装備データリスト</param>
	public static void RestoreUserEquips(List<UserEquipData> userEquips, List<UserEquipData> backupData)
	{
		// At most four entries are restored; for example, six backup entries add only the first
		// four.
		int min = Math.Min(backupData.Count, 4);
		for(int i=0; i<min; i++) {
			userEquips.Add(backupData[i]);
		}
	}

	/// <summary>
	/// ダミーのユーザークエスト装備データを生成する
	/// </summary>
	/// <param name="userEquip">ユーザークエスト装備データ</param>
	public static void CreateUserQuestEquip(UserEquipData userEquip, Dictionary<long, UserMedalData> userMedals)
	{
		// userMedals must not be empty, because list[0] is read. The equip id is the fixed value
		// 10, not a tick-based id.
		List<UserMedalData> list = new List<UserMedalData>(userMedals.Values);
		var id = 10L;
		userEquip.id = id;
		userEquip.userMedalIds[0] = list[0].id;
	}

	/// <summary>
	/// ダミーのユーザークエスト装備データを復元する
	/// </summary>
	/// <param name="userEquip">ユーザークエスト装備データ</param>
	public static void RestoreUserQuestEquip(UserEquipData userEquip, UserEquipData backupData)
	{
		userEquip.id = backupData.id;
		// Medal ids are copied into the existing array, so the target array must be at least as
		// long as the backup's.
		backupData.userMedalIds.CopyTo(userEquip.userMedalIds, 0);
	}

	/// <summary>
	/// ダミーのプレイヤーデータを生成する：ユーザープレゼント
	/// </summary>
	/// <param name="userPresents">ユーザープレゼントデータリスト</param>
	public static void CreateUserPresents(List<UserPresentData> userPresents)
	{
		// Adds 19 presents with ids 1 to 20, leaving out 10. Their types cycle through Medal,
		// Item, Gold, Ring and PresentedPaidPoint, and their dates run from 30 days ago to today.
		userPresents.Add(new UserPresentData(1, ConstData.PresentType.Medal, 1, "運営からプレゼント！", DateTime.Now.AddDays(-30)));
		userPresents.Add(new UserPresentData(2, ConstData.PresentType.Item, 1, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-30)));
		userPresents.Add(new UserPresentData(3, ConstData.PresentType.Gold, 100, "イベント参加報酬！", DateTime.Now.AddDays(-29)));
		userPresents.Add(new UserPresentData(4, ConstData.PresentType.Ring, 5, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-28)));
		userPresents.Add(new UserPresentData(5, ConstData.PresentType.PresentedPaidPoint, 10, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-25)));
		userPresents.Add(new UserPresentData(6, ConstData.PresentType.Medal, 2, "お詫び！", DateTime.Now.AddDays(-20)));
		userPresents.Add(new UserPresentData(7, ConstData.PresentType.Item, 2, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-15)));
		userPresents.Add(new UserPresentData(8, ConstData.PresentType.Gold, 200, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-11)));
		userPresents.Add(new UserPresentData(9, ConstData.PresentType.Ring, 10, "イベント参加報酬！", DateTime.Now.AddDays(-10)));
		userPresents.Add(new UserPresentData(11, ConstData.PresentType.PresentedPaidPoint, 20, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-9)));
		userPresents.Add(new UserPresentData(12, ConstData.PresentType.Medal, 3, "イベント参加報酬！", DateTime.Now.AddDays(-8)));
		userPresents.Add(new UserPresentData(13, ConstData.PresentType.Item, 3, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-7)));
		userPresents.Add(new UserPresentData(14, ConstData.PresentType.Gold, 300, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-6)));
		userPresents.Add(new UserPresentData(15, ConstData.PresentType.Ring, 15, "お詫び！", DateTime.Now.AddDays(-5)));
		userPresents.Add(new UserPresentData(16, ConstData.PresentType.PresentedPaidPoint, 30, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-4)));
		userPresents.Add(new UserPresentData(17, ConstData.PresentType.Medal, 4, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-3)));
		userPresents.Add(new UserPresentData(18, ConstData.PresentType.Item, 4, "イベント参加報酬！", DateTime.Now.AddDays(-2)));
		userPresents.Add(new UserPresentData(19, ConstData.PresentType.Gold, 400, "GarbeRoからのログインプレゼント！", DateTime.Now.AddDays(-1)));
		userPresents.Add(new UserPresentData(20, ConstData.PresentType.Ring, 20, "お詫び！", DateTime.Now.AddDays(0)));
	}

	/// <summary>
	/// ダミーのプレイヤーデータを復元する：ユーザープレゼント
	/// </summary>
	/// <param name="userPresents">ユーザープレゼントデータリスト</param>
	public static void RestoreUserPresents(List<UserPresentData> userPresents, List<UserPresentData> backupData)
	{
		foreach(UserPresentData data in backupData) {
			userPresents.Add(data);
		}
	}

	/// <summary>
	/// ダミーのプレイヤーデータを復元する：ユーザーフレンド
	/// </summary>
	/// <param name="userFriends">ユーザーフレンドデータリスト</param>
	public static void RestoreUserFriends(List<UserFriendData> userFriends, List<UserFriendData> backupData, Dictionary<long, MasterMedalData> masterMedals, Dictionary<long, MasterMonsterData> masterMonsters)
	{
		foreach(UserFriendData data in backupData) {
			// Only the master medal and monster links are restored for a friend's medals; ability
			// parameters are not rebuilt here. Both lookups throw if an id is missing.
			foreach(UserMedalData medal in data.userMedals) {
				medal.masterMedal = masterMedals[medal.masterMedalId];
				medal.masterMonster = masterMonsters[medal.masterMedal.masterMonsterId];
			}
			userFriends.Add(data);
		}
	}

	/// <summary>
	/// ダミーのユーザークエスト探索記録データを復元する
	/// </summary>
	/// <param name="questRecords">クエスト探索記録データリスト</param>
	public static void RestoreQuestRecords(Dictionary<long, QuestRecordData> questRecords, List<QuestRecordData> backupData)
	{
		foreach(QuestRecordData data in backupData) {
			// Keyed by questId, so two backup records for the same quest throw ArgumentException.
			questRecords.Add(data.questId, data);
		}
	}

	/// <summary>
	/// ダミーのドラマ再生記録データを復元する
	/// </summary>
	/// <param name="dramaRecords">ドラマ再生記録データリスト</param>
	public static void RestoreDramaRecords(Dictionary<string, DramaRecordData> dramaRecords, List<DramaRecordData> backupData)
	{
		foreach(DramaRecordData data in backupData) {
			// Keyed by file name, so a duplicate name in the backup throws ArgumentException.
			dramaRecords.Add(data.fileName, data);
		}
	}

	public static void CreateQuestMembers(List<QuestMemberData> questMembers, UserData userData, Dictionary<long, UserMedalData> userMedals)
	{
		List<UserMedalData> userMedalList = new List<UserMedalData>(userMedals.Values);
		// Members 1 and 2 get the user medals whose masterMedalId is 1 and 9. Find returns null
		// when no medal matches, and member 3 has no medal at all.
		questMembers.Add(new QuestMemberData(1, userData, userMedalList.Find((UserMedalData m)=>{ return m.masterMedalId==1; }), 0, null, null, null));
		questMembers.Add(new QuestMemberData(2, userData, userMedalList.Find((UserMedalData m)=>{ return m.masterMedalId==9; }), 0, null, null, null));
		questMembers.Add(new QuestMemberData(3, userData, null, 0, null, null, null));
	}

	public static void RestoreQuestMembers(List<QuestMemberData> questMembers, List<QuestMemberData> backupData, Dictionary<long, UserMedalData> userMedals)
	{
		foreach(QuestMemberData d in backupData) {
			// Each backup entry goes through a QuestMemberData constructor together with
			// userMedals, so new objects are added rather than the backup instances.
			questMembers.Add(new QuestMemberData(d, userMedals));
		}
	}
}
