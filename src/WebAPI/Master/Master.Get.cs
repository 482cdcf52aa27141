/*
 * Loads many master tables in one request. The response is a list of dictionaries: each key names
 * a table, and its value is a list of rows. Each recognised key rebuilds the matching appData
 * table, and tables absent from the response are left as they were. Unrecognised keys are only
 * logged. A non-list response returns false without touching any table.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WebAPI.Master {
	public class Get : WebAPI.Base {
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, appData.systemData.apiServer + "/api/masters");
		}
		protected override bool Deserialize() {
			var masters = responseData as List<object>;
			if (masters != null) {
				foreach (var master in masters) {
					// Every element must be a dictionary; any other element makes this cast throw.
					Dictionary<string, object> d = (Dictionary<string, object>)master;
					foreach (var item in d) {
						AppDebug.Log (item.Key);
						if (item.Key.Equals ("ability")) {
							appData.masterAbilities.Clear ();
							// Each value must be a list; a value that is not one makes the foreach
							// throw after the table has already been cleared.
							foreach (var it in item.Value as List<object>) {
								MasterAbilityData masterAbilityData = new MasterAbilityData ((Dictionary<string, object>)it);
								// In every id-keyed table, a repeated id overwrites the earlier
								// row, so the last one wins.
								appData.masterAbilities [masterAbilityData.id] = masterAbilityData;
							}
						} else
						if (item.Key.Equals ("ability_group")) {
							appData.masterAbilityGroups.Clear ();
							foreach (var it in item.Value as List<object>) {
								MasterAbilityGroupData masterAbilityGroup = new MasterAbilityGroupData ((Dictionary<string, object>)it);
								appData.masterAbilityGroups [masterAbilityGroup.id] = masterAbilityGroup;
							}
						} else
						if (item.Key.Equals ("item")) {
							// Items are built in a new dictionary and then swapped in, while the
							// other tables are cleared in place.
							Dictionary<long, MasterItemData> masterItemList = new Dictionary<long, MasterItemData> ();
							foreach (var it in item.Value as List<object>) {
								MasterItemData masterItemData = new MasterItemData ((Dictionary<string, object>)it);
								masterItemList [masterItemData.id] = masterItemData;
							}
							appData.masterItems = masterItemList;
						} else
						if (item.Key.Equals ("medal")) {
							appData.masterMedals.Clear ();
							foreach (var it in item.Value as List<object>) {
								MasterMedalData masterMedalData = new MasterMedalData ((Dictionary<string, object>)it);
								
								// Medals whose life is 0 or less are dropped.
								if (masterMedalData.life > 0) {
									appData.masterMedals [masterMedalData.id] = masterMedalData;
								}
							}
						} else
						if (item.Key.Equals ("medal_level_up")) {
							appData.masterMedalLevelUps.Clear ();
							// A level 0, exp 0 row is inserted first, so the server rows start at
							// index 1.
							MasterMedalLevelUpData mmlu = new MasterMedalLevelUpData ();
							mmlu.level = 0;
							mmlu.exp = 0;
							appData.masterMedalLevelUps.Add (mmlu);

							foreach (var it in item.Value as List<object>) {
								// Rows are appended in response order; no sort is applied.
								MasterMedalLevelUpData masterMedalLevelUpData = new MasterMedalLevelUpData ((Dictionary<string, object>)it);
								appData.masterMedalLevelUps.Add (masterMedalLevelUpData);
							}
						} else
						if (item.Key.Equals ("medal_rank_up")) {
							appData.masterMedalRankUps.Clear ();
							MasterMedalRankUpData mmr = new MasterMedalRankUpData ();
							foreach (var it in item.Value as List<object>) {
								MasterMedalRankUpData masterMedalRankUpData = new MasterMedalRankUpData ((Dictionary<string, object>)it);
								// Rank-up rows are keyed by masterMedalId rather than by their own
								// id.
								appData.masterMedalRankUps.Add (masterMedalRankUpData.masterMedalId,masterMedalRankUpData);
							}
						} else 
						if (item.Key.Equals ("skill")) {
							appData.masterSkills.Clear ();
							foreach (var it in item.Value as List<object>) {
								MasterSkillData masterSkillData = new MasterSkillData ((Dictionary<string, object>)it);
								appData.masterSkills [masterSkillData.id] = masterSkillData;
							}
						} else
						if (item.Key.Equals ("skill_offset")) {
							appData.masterSkillOffsets.Clear ();
							foreach (var it in item.Value as List<object>) {
								MasterSkillOffsetData masterSkiillOffsetData = new MasterSkillOffsetData ((Dictionary<string, object>)it);
								appData.masterSkillOffsets [masterSkiillOffsetData.id] = masterSkiillOffsetData;
							}
						} else
						if (item.Key.Equals ("purchase")) {
							appData.masterPurchases.Clear ();
							foreach (var it in item.Value as List<object>) {
								MasterPurchaseData masterPurchase = new MasterPurchaseData ((Dictionary<string, object>)it);
								// Purchases are kept as a list in response order, not keyed.
								appData.masterPurchases.Add (masterPurchase);
							}
						} else
						if (item.Key.Equals ("user_level_up")) {
							appData.masterUserLevelUps.Clear ();
							// The same leading level 0, exp 0 row as the medal level-ups.
							MasterUserLevelUpData mulu = new MasterUserLevelUpData ();
							mulu.level = 0;
							mulu.exp = 0;
							appData.masterUserLevelUps.Add (mulu);

							foreach (var it in item.Value as List<object>) {
								MasterUserLevelUpData masterUserLevelUp = new MasterUserLevelUpData ((Dictionary<string, object>)it);
								appData.masterUserLevelUps.Add (masterUserLevelUp);
							}
						} else
						if (item.Key.Equals ("monster")) {
							appData.masterMonsters.Clear ();
							foreach (var it in item.Value as List<object>) {
								MasterMonsterData masterMosterData = new MasterMonsterData ((Dictionary<string, object>)it);
								appData.masterMonsters [masterMosterData.id] = masterMosterData;
							}
						}
					}
				}
				return true;
			}
			return false;
		}
	}
}
