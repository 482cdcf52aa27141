/*
 * Loads the current user's items into a new dictionary keyed by masterItemId and swaps it into
 * appData.userItems on success.
 */
using System.Collections.Generic;

namespace WebAPI.UserItem
{
	public class Get : Base {
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/items");
		}
		protected override bool Deserialize() {
			Dictionary<long, UserItemData> userItems = new Dictionary<long, UserItemData> ();
			var items = responseData as List<object>;
			if (items != null)
			{
				foreach (var item in items) {
					UserItemData userItemData = new UserItemData((Dictionary<string, object>)item);
					// Item masters must already be loaded; a masterItemId missing from
					// appData.masterItems throws.
					userItemData.masterItem = appData.masterItems [userItemData.masterItemId];
					userItems[userItemData.masterItemId] = userItemData;
				}
				appData.userItems = userItems;
				return true;
			}
			return false;
		}
	}
}
