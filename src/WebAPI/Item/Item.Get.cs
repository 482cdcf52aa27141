/*
 * Loads item masters into a fresh dictionary keyed by id and swaps it into appData.masterItems
 * only on success, so a non-list response keeps the old table. User item requests look up their
 * masters in this table.
 */
using System.Collections.Generic;

namespace WebAPI.Item {
	public class Get : Base {
		public override void Request(){
			BeginRequest(WebAPI.Base.Method.Get, appData.systemData.apiServer + "/api/items");
		}
		protected override bool Deserialize(){
			Dictionary<long,MasterItemData> itemMasterList = new Dictionary<long, MasterItemData> ();
			var items = responseData as List<object>;
			if (items != null){
				foreach (var item in items) {
					MasterItemData masterItemData = new MasterItemData ((Dictionary<string, object>)item);
					itemMasterList [masterItemData.id] = masterItemData;
				}
				appData.masterItems = itemMasterList;
				return true;
			}
			return false;
		}
	}
}
