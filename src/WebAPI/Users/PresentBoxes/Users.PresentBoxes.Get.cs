/*
 * Loads the current user's present box into appData.userPresents in response order. The list is
 * cleared before the type check, so a non-list response leaves it empty and returns false.
 */
using System.Collections.Generic;

namespace WebAPI.Users.PresentBoxes
{
	public class Get : WebAPI.Base{
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, appData.systemData.apiServer + "/api/users/" + appData.userData.identityKey + "/present_boxes");
		}

		protected override bool Deserialize() {
			var presents = responseData as List<object>;
			appData.userPresents.Clear();
			if (presents != null)
			{
				foreach (var present in presents) {
					UserPresentData userPresentData = new UserPresentData((Dictionary<string, object>)present);
					appData.userPresents.Add(userPresentData);
				}
				return true;
			}
			return false;
		}
	}
}
