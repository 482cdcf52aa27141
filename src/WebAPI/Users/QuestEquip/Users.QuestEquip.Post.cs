/*
 * Saves the main medal and three sub medal ids to equip set 1, the set the matching Get reads. The
 * response is ignored and appData is not changed, so the local copy changes only on a later fetch.
 */
using System.Collections.Generic;

namespace WebAPI.Users.QuestEquip
{
	public class Post : WebAPI.Base {
		public long mainMedalId;
		public long subMedal1Id;
		public long subMedal2Id;
		public long subMedal3Id;
		public override void Request() {
			parameters = new Dictionary<string, object>();
			parameters["main_medal_id"] = mainMedalId;
			parameters["sub_medal_1_id"] = subMedal1Id;
			parameters["sub_medal_2_id"] = subMedal2Id;
			parameters["sub_medal_3_id"] = subMedal3Id;
			BeginRequest(Base.Method.Post, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/equips/1");
		}
		protected override bool Deserialize() {
			return true;
		}
	}
}
