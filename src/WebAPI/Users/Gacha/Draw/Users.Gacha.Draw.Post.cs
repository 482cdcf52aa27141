/*
 * Draws from gacha gachaId for the current user. A response type of 0 means success: user data is
 * refreshed, each drawn medal replaces or joins appData.userMedals, and the item list is rebuilt.
 * Any other type returns false with appData untouched. The caller reads type, userMedalData and
 * uniteData afterwards.
 */
using System.Collections.Generic;

namespace WebAPI.Users.Gacha.Draw {
	public class Post : Base{
		public int type;
		public int gachaId;
		/// <summary>
		/// Parallel to userMedalData: entry i holds the unite data of medal i, or null when that
		/// medal has none.
		/// </summary>
		public UniteData[] uniteData;
		public UserMedalData[] userMedalData;
		public override void Request() {
			parameters = new Dictionary<string, object>();
			BeginRequest(WebAPI.Base.Method.Post, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/gachas/" + gachaId + "/draw");
		}
		
		protected override bool Deserialize() {
			Dictionary<string, object> result = (Dictionary<string, object>)responseData;
			type = result.GetInt("type");
			if (type == 0) {
				appData.userData.Deserialize((Dictionary<string, object>)result ["user"]);
			
				List<object> Medals = (List<object>)result ["medals"];
				userMedalData = new UserMedalData[Medals.Count];
				uniteData = new UniteData[Medals.Count];
				for (int i = 0; i< Medals.Count; i++) {
					Dictionary<string, object> Medal = (Dictionary<string, object>)Medals [i];
					// Removing the id first lets a medal already owned be replaced instead of
					// added a second time.
					appData.userMedals.Remove (Medal.GetLong ("id"));
			 		userMedalData [i] = new UserMedalData (Medal, appData.masterMedals, appData.masterMonsters);
					appData.userMedals.Add (userMedalData [i].id, userMedalData [i]);

					if (Medal.ContainsKey ("unite")) {
						uniteData [i] = new UniteData ();
						if (uniteData [i] != null) {
							uniteData [i].Deserialize ((Dictionary<string, object>)Medal ["unite"]);
						} else {
							return false;
						}
					} else {
						uniteData [i] = null;
					}
				}
				appData.userItems.Clear();
				List<object> Items = (List<object>)result ["items"];
				for (int j = 0; j < Items.Count; j++) {
					Dictionary<string, object> Item = (Dictionary<string,object>)Items [j];
					UserItemData userItemData = new UserItemData (Item);
					// Item masters must already be loaded.
					userItemData.masterItem = appData.masterItems [userItemData.masterItemId];
					appData.userItems.Add (userItemData.masterItemId, userItemData);
				}
			}else {
				return false;
			}
			return true;
		}
	}
}
