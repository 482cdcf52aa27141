/*
 * Loads the ability tree from a fixed host and rebuilds appData.masterAbilityGroups keyed by id.
 * The table is cleared even when the response is not a list, and that case returns false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WebAPI.AbilityGroup
{
	public class Get : WebAPI.Base {
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, "http://mock-api.example" + "/api/ability_tree");
		}
		protected override bool Deserialize() {
			var abilityGroups = responseData as List<object>;
			appData.masterAbilityGroups.Clear();
			if (abilityGroups != null)
			{
				foreach (var abilityGroup in abilityGroups) {
					MasterAbilityGroupData abilityGroupData = new MasterAbilityGroupData((Dictionary<string, object>)abilityGroup);
					// A repeated id keeps the last row.
					appData.masterAbilityGroups[abilityGroupData.id] = abilityGroupData;
				}
				return true;
			}
			return false;
		}
	}
}
