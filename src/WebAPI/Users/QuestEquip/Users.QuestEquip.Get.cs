/*
 * Fetches the user's equip set 1 and deserializes it into the existing appData.userQuestEquip
 * object, then dumps that object as XML for debugging. A non-dictionary response returns false.
 */
using System.Collections.Generic;

namespace WebAPI.Users.QuestEquip
{
	public class Get : WebAPI.Base{
		
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/equips/" + 1);
		}

		protected override bool Deserialize() {
			var dic = responseData as Dictionary<string, object>;
			if (dic != null) {
				appData.userQuestEquip.Deserialize ((Dictionary<string, object>)responseData);
				AppDebug.DumpToXML(appData.userQuestEquip);
				return true;
			}
			return false;
		}	
	}
}
