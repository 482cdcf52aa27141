/*
 * Fetches either every area or one area into appData.masterAreas, chosen by areaId.
 */
using System.Collections.Generic;

namespace WebAPI.Areas
{
	public class Get : WebAPI.Base {
		/// <summary>
		/// 0 requests the full list and replaces the table; any other value requests that area and
		/// updates only its entry.
		/// </summary>
		public long areaId;
		public override void Request()
		{
			if (areaId == 0) {
				BeginRequest (WebAPI.Base.Method.Get, appData.systemData.apiServer + "/api/areas");
			} else {
				BeginRequest (WebAPI.Base.Method.Get, appData.systemData.apiServer + "/api/areas/" + areaId);
			}
		}
		protected override bool Deserialize ()
		{
			if (areaId == 0) {
				var areas = responseData as List<object>;
				// Cleared before the type check, so a non-list response empties the table and
				// returns false.
				appData.masterAreas.Clear ();
				if (areas != null) {
					foreach (var power in areas) {
						MasterAreaData masterAreaData = new MasterAreaData ((Dictionary<string, object>)power);
						appData.masterAreas [masterAreaData.id] = masterAreaData;
					}
					return true;
				}
			} else {
				var area = responseData as Dictionary<string, object>;
				if (area != null) {
					MasterAreaData masterAreaData = new MasterAreaData (area);
					// Other areas stay as they were; an existing entry with the same id is
					// overwritten.
					appData.masterAreas [masterAreaData.id] = masterAreaData;
					return true;
				}
			}
			return false;
		}
	}
}
