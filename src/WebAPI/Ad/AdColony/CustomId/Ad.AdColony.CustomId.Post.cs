/*
 * Opens an AdColony transaction for the current user and stores the returned custom_id in
 * appData.adColonyData.customId, which the matching Get puts in its URL.
 */
using System.Collections.Generic;

namespace WebAPI.Ad.AdColony.CustomId
{
	public class Post : Base {

		public override void Request(){
			BeginRequest(Base.Method.Post, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/adcolony/transactions");
		}

		protected override bool Deserialize(){
			Dictionary<string, object> dic = responseData as Dictionary<string, object>;
			if (dic != null) {
				appData.adColonyData.customId = dic.GetLong ("custom_id");
				return true;
			}
			return false;
		}
	}
}
