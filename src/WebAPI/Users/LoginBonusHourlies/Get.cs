/*
 * Claims the login bonus and applies what the response returns: the user record, the full item
 * list and any new medals. The user and items go straight into appData. Medals are only collected
 * in this request's receivedMedals and uniteDataList for the caller to read, and are not added to
 * appData.userMedals. Each section is optional and is handled only when its key is present.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace WebAPI.Users.LoginBonusHourlies
{
    /// <summary>
    /// ログインボーナスを受け取る
    /// </summary>
    public class Get : Base
    {
        /// <summary>
        /// 受け取った新規メダルのリスト.
        /// </summary>
        public LinkedList<UserMedalData> receivedMedals = new LinkedList<UserMedalData>();

        /// <summary>
        /// 変化したユナイトの情報のリスト.
        /// </summary>
        public LinkedList<UniteData> uniteDataList = new LinkedList<UniteData>();

        public List<UserData> users = new List<UserData>();

        /// <summary>
        /// 初期化時にセットアップを実行
        /// </summary>
        public Get()
        {
        }

        /// <summary>
        /// 逆シリアライズを実行
        /// </summary>
        /// <returns>成功したらtrue</returns>
        protected override bool Deserialize()
        {            
            Dictionary<string, object> dict = responseData as Dictionary<string, object>;
            if (dict != null)
            {
                // データを逆シリアライズする
                if (dict.ContainsKey("user"))
                {
                    Dictionary<string, object> user = (Dictionary<string, object>)dict["user"];
                    appData.userData.Deserialize(user);
                }
                if (dict.ContainsKey("items"))
                {
                    // The items section replaces appData.userItems as a whole, keyed by master
                    // item id; a repeated id keeps the last entry.
                    Dictionary<long, UserItemData> items = new Dictionary<long, UserItemData>();
                    List<object> itemDatas = (List<object>)dict["items"];
                    if (itemDatas != null)
                        {
                        foreach (Dictionary<string, object> obj in itemDatas)
                        {
                            UserItemData item = new UserItemData(obj);
                            // Every item's master id must already be in appData.masterItems.
                            item.masterItem = appData.masterItems[item.masterItemId];
                            items[item.masterItemId] = item;
                        }
                        appData.userItems = items;
                    }
                }
                if (dict.ContainsKey("medals"))
                {
                    IList medals = (IList)dict["medals"];
                    if (medals != null)
                    {
                        for(var i=0; i<medals.Count; i++)
                        {
                            Dictionary<string, object> medal = (Dictionary<string, object>)medals[i];
                            // Each medal entry must carry a unite dictionary. The two lists are
                            // filled in step, so the nth node of each belongs to the same medal.
                            uniteDataList.AddLast(new UniteData((Dictionary<string, object>)medal["unite"]));
                            // This object is built from the response only to look up its master
                            // medal id.
                            UserMedalData data = new UserMedalData(medal, appData.masterMedals, appData.masterMonsters);
                            MasterMedalData masterMeal = appData.masterMedals[data.masterMedalId];
                            // The received medal gets a locally made id: the current tick count
                            // plus appData.userPresents.Count times 100000. For example, three
                            // presents add 300000.
                            UserMedalData userdata = new UserMedalData((System.DateTime.Now.Ticks + appData.userPresents.Count*100000),
                                masterMeal,
                                appData.masterMonsters, appData.masterAbilityGroups);
                            // Rarity comes from the response entry, not from the master medal.
                            userdata.rarity = System.Convert.ToInt32(medal["rarity"]);
                            receivedMedals.AddLast(userdata);
                        }
                    }
                }
                return true;
            }    
            return false;
        }

        /// <summary>
        /// 通信リクエスト
        /// </summary>
        public override void Request()
        {
            BeginRequest(Base.Method.Get,
                             string.Format("{0}/api/users/{1}/mypages/login_bonus",
                                 appData.systemData.apiServer,
                                 appData.userData.identityKey),
                         null);
        }
    }
}
