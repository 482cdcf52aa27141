/*
 * Turns a battle-result dictionary into typed fields: scalar rewards, four id arrays, medal and
 * formation lists, and a refreshed area table. Deserialize does all the parsing, and the
 * dictionary constructor only forwards to it. Medals are built against AppData's master medal and
 * monster tables. The areas block rewrites AppData's masterAreas, so parsing a result changes
 * shared state beyond this object.
 */
using System.Collections;
using System.Collections.Generic;

public class BattleResult
{
	public long areaId;
	public long questId;
	
	public long[] userMedalIds;
	public int rating;
	public long[] enemyGroupIds;
	public int exp;
	public long gold;
	public long[] itemIds;
	public long[] medalIds;
	public LinkedList<UserMedalData> userNewMedals = new LinkedList<UserMedalData>();
	public LinkedList<UserMedalData> userUniteMedals = new LinkedList<UserMedalData>();
	public LinkedList<UniteData> uniteDataList = new LinkedList<UniteData>();
	public LinkedList<UserFormationData> userNewFormations = new LinkedList<UserFormationData>();
	public Dictionary<long,MasterAreaData> currentAreas = new Dictionary<long, MasterAreaData>();
	
	/// <summary>
	/// Defaults area and quest to 1; the id arrays stay null until Deserialize runs.
	/// </summary>
	public BattleResult()
	{
		this.areaId = 1;
		this.questId = 1;
	}
	
	public BattleResult(Dictionary<string, object> data)
	{
		Deserialize(data);
	}
	
	public void Deserialize(Dictionary<string, object> data)
	{
		areaId = data.GetLong("areaId");
		questId = data.GetLong("questId");
		
		rating = data.GetInt("rating");
		exp = data.GetInt("exp");
		gold = data.GetInt("gold");
		
		// Each id list is read with the dictionary indexer, so a missing key throws. Elements are
		// parsed from their string form, so an id boxed as int, long or string gives the same
		// long.
		var dataIds = (IList)data["user_medal_ids"];
		userMedalIds = new long[dataIds.Count];
		for (int i = 0; i < dataIds.Count; i++)
		{
			userMedalIds[i] = long.Parse(dataIds[i].ToString());
		}
		
		var dataGroups = (IList)data["enemy_group_ids"];
		enemyGroupIds = new long[dataGroups.Count];
		for (int i = 0; i < dataGroups.Count; i++)
		{
			enemyGroupIds[i] = long.Parse(dataGroups[i].ToString());
		}
		
		var dataItemIds = (IList)data["item_ids"];
		itemIds = new long[dataItemIds.Count];
		for (int i = 0; i < dataItemIds.Count; i++)
		{
			itemIds[i] = long.Parse(dataItemIds[i].ToString());
		}
		
		var dataMedalIds = (IList)data["medal_ids"];
		medalIds = new long[dataMedalIds.Count];
		for (int i = 0; i < dataMedalIds.Count; i++)
		{
			medalIds[i] = long.Parse(dataMedalIds[i].ToString());
		}
		
		if(data["medals"] != null)
		{
			AppData app = AppData.GetInstance();
			var dataMedals = (IList)data["medals"];
			for (int i = 0; i < dataMedals.Count; i++) 
			{				
				var medalData = (Dictionary<string, object>)dataMedals[i];
				UserMedalData medal = new UserMedalData(medalData, app.masterMedals, app.masterMonsters);
				// A medal with uniteCount 0 is new. Any other medal goes to userUniteMedals, and
				// its "unite" entry is added to uniteDataList in the same step, so the two lists
				// match index by index.
				if(medal.uniteCount == 0)
				{
					userNewMedals.AddLast(medal);
				}
				else
				{
					userUniteMedals.AddLast(medal);
					uniteDataList.AddLast(new UniteData((Dictionary<string, object>)medalData["unite"]));
				}
			}
		}
		if(data["formations"] != null)
		{
			var dataFormations = (IList)data["formations"];
			for (int i = 0; i < dataFormations.Count; i++)
			{			
				var formationData = (Dictionary<string, object>)dataFormations[i];
				UserFormationData formation = new UserFormationData(formationData);
				userNewFormations.AddLast(formation);
			}
		}
		
		if(data["areas"] != null)
		{
			AppData app = AppData.GetInstance();
			var areas = data["areas"] as List<object>;
			// The table is cleared before the type check, so an areas value that is not a
			// List<object> leaves it empty. A repeated id keeps its last entry.
			app.masterAreas.Clear();
			if (areas != null)
			{
				foreach (var area in areas)
				{
					MasterAreaData areaData = new MasterAreaData((Dictionary<string, object>)area);
					app.masterAreas[areaData.id] = areaData;
				}
				
			}
		}
	}
}
