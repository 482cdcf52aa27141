/*
 * Asks the configured API server for an access token and stores its access_token string in
 * appData.accessToken; a non-dictionary response returns false and leaves the old token.
 */
using System.Collections.Generic;

namespace WebAPI.AccessToken
{
	public class Get : Base {
		public override void Request()
		{
			AppDebug.Log(appData.systemData.apiServer);
			BeginRequest(Method.Get, appData.systemData.apiServer + "/api/access_token");
		}

		protected override bool Deserialize()
		{
			var data = responseData as Dictionary<string, object>;
			if (data != null)
			{
				appData.accessToken = data["access_token"] as string;
				return true;
			}
			return false;
		}
	}
}
