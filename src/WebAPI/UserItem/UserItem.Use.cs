/*
 * Uses itemId and applies the returned user data and item list to appData, with the same response
 * handling as selling.
 */
using System.Collections.Generic;

namespace WebAPI.UserItem
{
	public class Use : WebAPI.Base {
		public long itemId;
		public override void Request ()
		{
			parameters = new Dictionary <string, object> ();
			parameters.Add ("item_id", itemId);
			BeginRequest (WebAPI.Base.Method.Post, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/items/use");
		}

		protected override bool Deserialize ()
		{
			// Unchecked casts: a response without "user" or "items" throws rather than returning
			// false.
			Dictionary <string, object> result = (Dictionary<string, object>)responseData;
			appData.userData.Deserialize ((Dictionary<string, object>)result ["user"]);
			appData.userItems.Clear ();
			List<object> items = (List<object>)result ["items"];
			for (int i = 0; i < items.Count; i++) {
				Dictionary<string, object> item = (Dictionary<string, object>)items [i];
				UserItemData userItemData = new UserItemData (item);
				// Item masters must be loaded first; a masterItemId not in appData.masterItems
				// throws.
				userItemData.masterItem = appData.masterItems [userItemData.masterItemId];
				appData.userItems.Add (userItemData.masterItemId, userItemData);
			}

			return true;
		}
	}
}
