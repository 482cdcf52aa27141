/*
 * Fetches the current user's areas and rebuilds appData.masterAreas keyed by id. The table is
 * cleared only after the response proves to be a list, so a failed parse keeps the previous areas.
 */
using System.Collections.Generic;

namespace WebAPI.AreaList
{
	public class Get : WebAPI.Base{
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/areas");
		}
		protected override bool Deserialize() {
			var areas = responseData as List<object>;
			if (areas != null)
			{
				appData.masterAreas.Clear ();
				foreach (var area in areas) {
					MasterAreaData masterAreaData = new MasterAreaData((Dictionary<string, object>)area);
					appData.masterAreas[masterAreaData.id] = masterAreaData;
				}
				return true;
			}
			return false;
		}
	}
}
