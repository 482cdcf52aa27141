/*
 * Loads medal masters from a fixed host into appData.masterMedals keyed by id, skipping medals
 * whose life is 0 or less. The table is cleared first, so a non-list response leaves it empty.
 */
using System.Collections.Generic;

namespace WebAPI.Medal
{
	public class Get : WebAPI.Base {
		public long medalId;
		public override void Request()
		{
			BeginRequest(WebAPI.Base.Method.Get, "http://mock-api.example" + "/api/medals");
		}

		protected override bool Deserialize ()
		{
			var medals = responseData as List<object>;
			appData.masterMedals.Clear();
			if (medals != null) {
				foreach (var medal in medals) {
					MasterMedalData masterMedalData = new MasterMedalData ((Dictionary<string, object>)medal);
					if (masterMedalData.life > 0) {
						appData.masterMedals [masterMedalData.id] = masterMedalData;
					}
				}
				return true;
			}
			return false;
		}
	}
}
