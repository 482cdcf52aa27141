using System.Collections.Generic;

namespace WebAPI.Users.Equips
{
	public class Get : WebAPI.Base{
		public long equipId;
		public override void Request(){
			if(equipId == 0){
			BeginRequest (Base.Method.Get, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/equips");
			}else{
				BeginRequest(Base.Method.Get, appData.systemData.apiServer + "/api/users/" +
				             appData.userData.identityKey + "/equips/" + equipId);
			}
		}
		protected override bool Deserialize() {
			// An equipId of 0 rebuilds the full list; otherwise the matching entry is updated in
			// place or appended.
			if (equipId == 0) {
				var equipsList = responseData as List<object>;
				AppDebug.Log (responseText);
				appData.userEquips.Clear ();
				for (int i=0; i<equipsList.Count; i++) {
					var dic = (Dictionary<string, object>)equipsList [i];
					UserEquipData userQuestEquip = new UserEquipData (dic);
					appData.userEquips.Add (userQuestEquip);
				}
				return true;
			} else {
				var userEquip = responseData as Dictionary<string, object>;
				if (userEquip != null) {
					long targetId = (long)userEquip ["id"];
					UserEquipData existUserEquip = appData.userEquips.Find (
					(UserEquipData present) => { 
						return present.id == targetId;
					});
					if (existUserEquip != null) {
						existUserEquip.Deserialize (userEquip);
					}else{
						appData.userEquips.Add (new UserEquipData (userEquip));
					}
					return true;
				}
			}
			return false;
		}
	}
}
