/*
 * Loads medal level-up rows from a fixed host into appData.masterMedalLevelUps as a list in
 * response order.
 */
using System.Collections.Generic;

namespace WebAPI.MedalLevelUp
{
	public class Get : WebAPI.Base{
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, "http://mock-api.example" + "/api/medal_level_ups");
		}
		protected override bool Deserialize() {
			var medalLevelUps = responseData as List<object>;
			appData.masterMedalLevelUps.Clear();
			MasterMedalLevelUpData mlud = new MasterMedalLevelUpData();
			mlud.level = 0;
			mlud.exp = 0;
			// This row goes in before the type check, so the list always starts with it and holds
			// only it when the response is not a list.
			appData.masterMedalLevelUps.Add(mlud);
			if (medalLevelUps != null)
			{
				foreach (var medalLevelUp in medalLevelUps) {
					MasterMedalLevelUpData masterMedalLevelUpData = new MasterMedalLevelUpData((Dictionary<string, object>)medalLevelUp);
					appData.masterMedalLevelUps.Add(masterMedalLevelUpData);
				}
				return true;
			}
			return false;
		}
	}
}
