/*
 * Queries the status of the current user's AdColony transaction, named by the customId that the
 * matching Post stored, and keeps it in appData.adColonyData.status.
 */
using System.Collections.Generic;

namespace WebAPI.Ad.AdColony.CustomId
{
	public class Get : Base {
		
		public override void Request(){
			BeginRequest(Base.Method.Get, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/adcolony/transactions/" + appData.adColonyData.customId);
		}

		protected override bool Deserialize(){
			var data = responseData as Dictionary<string, object>;
			if (data != null) {
				appData.adColonyData.status = data.GetInt("status");
				return true;
			}
			return false;
		}
	}
}
