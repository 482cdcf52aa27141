/*
 * Fetches the list of gachas into the public gachaHost array for the caller, without touching
 * appData. The response is cast directly, so anything but a list throws.
 */
using System.Collections.Generic;

namespace WebAPI.Users.Gacha.Host {
	public class Get : Base {
		string json;
		public GachaHost[] gachaHost;
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, appData.systemData.apiServer + "/api/gachas");
		}
		
		protected override bool Deserialize() {
			var gachaHosts = (List<object>)responseData ;
			gachaHost = new GachaHost[gachaHosts.Count];
			for (int i=0; i<gachaHosts.Count; i++) {
				Dictionary<string, object> d = (Dictionary<string, object>)gachaHosts [i];
				gachaHost[i] = new GachaHost (d);
			}
			return true;
		}
	}
}
