/*
 * Loads medal rank-up rows from a fixed host into appData.masterMedalRankUps, keyed by
 * masterMedalId rather than row id. The table is cleared first, so a non-list response leaves it
 * empty and returns false.
 */
using System.Collections.Generic;

namespace WebAPI.MedalRankUp {
	public class Get : WebAPI.Base {
		public override void Request() {
			BeginRequest(WebAPI.Base.Method.Get, "http://mock-api.example" + "/api/medal_rank_ups");
		}
		protected override bool Deserialize()
		{
			var medalRankUps = responseData as List<object>;
			appData.masterMedalRankUps.Clear();
			MasterMedalRankUpData mrud = new MasterMedalRankUpData();
			if (medalRankUps != null)
			{
				foreach (var medalRankUp in medalRankUps) {
					MasterMedalRankUpData masterMedalRankUpData = new MasterMedalRankUpData((Dictionary<string, object>)medalRankUp);
					appData.masterMedalRankUps.Add(masterMedalRankUpData.masterMedalId,masterMedalRankUpData);
				}
				return true;
			}
			return false;
		}
	}
}
