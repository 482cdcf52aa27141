/*
 * Loads ability master data from a fixed host and rebuilds appData.masterAbilities keyed by id.
 * The table is cleared before the type check, so a non-list response leaves it empty and returns
 * false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WebAPI.Ability
{
	public class Get : WebAPI.Base {
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, "http://mock-api.example" + "/api/abilities");
		}
		protected override bool Deserialize() {
			var abilities = responseData as List<object>;
			appData.masterAbilities.Clear();
			if (abilities != null)
			{
				foreach (var ability in abilities) {
					MasterAbilityData masterAbilityData = new MasterAbilityData((Dictionary<string, object>)ability);
					appData.masterAbilities[masterAbilityData.id] = masterAbilityData;
				}
				return true;
			}
			return false;
		}
	}
}
