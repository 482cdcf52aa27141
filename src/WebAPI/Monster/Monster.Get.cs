/*
 * Loads character masters from a fixed host and rebuilds appData.masterMonsters keyed by id.
 * Clearing happens before the type check, so a non-list response empties the table.
 */
using System.Collections.Generic;

namespace WebAPI.Monster
{
	public class Get : WebAPI.Base{
		public override void Request()
		{
			BeginRequest(WebAPI.Base.Method.Get, "http://mock-api.example" + "/api/characters");
		}

		protected override bool Deserialize() {
			var monsters = responseData as List<object>;
			appData.masterMonsters.Clear();
			if (monsters != null)
			{
				foreach (var monster in monsters) {
					MasterMonsterData masterMosterData = new MasterMonsterData((Dictionary<string, object>)monster);
					appData.masterMonsters[masterMosterData.id] = masterMosterData;
				}
				return true;
			}
			return false;
			
		}
	}
}
