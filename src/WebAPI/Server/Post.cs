/*
 * Asks the init endpoint for the server settings and stores them in appData.systemData. The
 * apiServer it sets is the base URL that every other request in these files puts into its path, so
 * this call must finish first. The request itself uses AppMain's init URL because apiServer is not
 * known yet.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Server
{
	/// <summary>
	/// サーバー情報を取得する.
	/// </summary>
	public class Post : Base
	{
		/// <summary>
		/// ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public Post()
		{
		}
		
		/// <summary>
		/// 逆ｼﾘｱﾗｲｽﾞを実行
		/// </summary>
		/// <returns>成功したらtrue</returns>
		protected override bool Deserialize( )
		{			
			Dictionary<string, object> rdata = responseData as Dictionary<string, object>;

			if (rdata != null)
			{
				// If a value is not a string, the as cast stores null.
				appData.systemData.apiServer = rdata ["api_server"] as string;
				appData.systemData.assetServer = rdata ["asset_server"] as string;
				appData.systemData.env = rdata.GetInt("env");
				appData.systemData.currentVersion = rdata.GetInt("version");
				appData.systemData.assetRevision = rdata.GetInt("revision");
				appData.systemData.masterRevision = rdata.GetInt("master_revision");
				appData.systemData.adType = rdata.GetInt("ad_type");
				appData.systemData.isForceUpdate =  rdata.GetBool("is_force_update");
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// ﾘｸｴｽﾄ
		/// </summary>
		public override void Request()
		{
			BeginRequest(Base.Method.Post,
			             string.Format("{0}/api/system",
				              AppMain.GetInstance().GetInitApiUrl()),
			              null);
		}
	}
}
