// Stand-in for the game's server: the route table (every route of src/WebAPI, the asset server and
// the server-hosted pages), each answered from the data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using LitJson;

namespace GameServer
{
	public partial class Server
	{
		class Route
		{
			public string method;
			public Regex regex;
			public Func<Match, JsonData, object> handler;
		}

		readonly List<Route> routes = new List<Route>();

		// data/*.json
		JsonData system, masters, player, world, assets;

		void LoadData()
		{
			system = ReadJson("system.json");
			masters = ReadJson("masters.json");
			player = ReadJson("player.json");
			world = ReadJson("world.json");
			assets = ReadJson("assets.json");
		}

		JsonData ReadJson(string file)
		{
			return JsonMapper.ToObject(File.ReadAllText(Path.Combine(dataDir, file)));
		}

		void On(string method, string pattern, Func<Match, JsonData, object> handler)
		{
			// {key} (the identity key) may be empty: a client with no saved key still gets an answer.
			string regex = Regex.Replace(pattern.Replace("{key}", "(?<key>[^/]*)"), @"\{(\w+)\}", "(?<$1>[^/]+)");
			routes.Add(new Route { method = method, regex = new Regex("^" + regex + "/?$"), handler = handler });
		}

		object Dispatch(string method, string path, JsonData body)
		{
			foreach (Route route in routes)
			{
				if (route.method != method) continue;
				Match m = route.regex.Match(path);
				if (m.Success) return route.handler(m, body);
			}
			return null;
		}

		static long N(Match m, string group)
		{
			return long.Parse(m.Groups[group].Value);
		}

		void SetupRoutes()
		{
			const string U = "/api/users/{key}";

			// boot
			On("POST", "/api/system", (m, b) => {
				JsonData r = Clone(system);
				r["api_server"] = Url;
				r["asset_server"] = Url;
				return r;
			});
			On("GET", "/api/access_token", (m, b) => {
				JsonData r = Obj();
				r["access_token"] = "token-" + Guid.NewGuid().ToString("N");
				return r;
			});
			On("GET", "/api/masters", (m, b) => {
				JsonData r = Arr();
				foreach (string table in masters.Keys)
				{
					JsonData o = Obj();
					o[table] = masters[table];
					r.Add(o);
				}
				return r;
			});

			// users
			On("POST", "/api/users", (m, b) => {
				JsonData user = player["user"];
				foreach (string k in new[] { "name", "majo_name", "miru_name" })
				{
					if (Has(b, k) && b[k] != null) user[k] = (string)b[k];
				}
				JsonData r = User(Has(b, "identity_key") && b["identity_key"] != null ? (string)b["identity_key"] : null);
				r["migration_key"] = Guid.NewGuid().ToString("N");
				return r;
			});
			On("GET", "/api/users/dev_list", (m, b) => {
				JsonData r = Arr();
				r.Add(User(null));
				return r;
			});
			On("GET", U, (m, b) => User(m.Groups["key"].Value));
			On("GET", U + "/mypages", (m, b) => {
				JsonData r = Obj();
				r["user"] = User(m.Groups["key"].Value);
				r["login_bonus_hourlies"] = Clone(player["login_bonus_hourlies"]);
				r["present_count"] = player["presents"].Count;
				return r;
			});
			On("GET", U + "/mypages/login_bonus", (m, b) => {
				JsonData r = Obj();
				r["user"] = User(m.Groups["key"].Value);
				r["items"] = Clone(player["items"]);
				r["medals"] = Clone(player["login_bonus_medals"]);
				return r;
			});

			// areas and quests
			On("GET", U + "/areas", (m, b) => Clone(world["areas"]));
			On("GET", U + "/areas/materials/{item}", (m, b) => {
				JsonData r = Arr();
				foreach (JsonData area in world["areas"])
				{
					JsonData o = Obj();
					o["id"] = area["id"];
					o["name"] = area["name"];
					r.Add(o);
				}
				return r;
			});
			On("GET", U + "/areas/{a}/quests", (m, b) => Quests(N(m, "a")));
			On("GET", U + "/areas/{a}/quests/{q}", (m, b) => BattleData(N(m, "q")));
			On("GET", U + "/areas/{a}/quests/{q}/enemies", (m, b) => BattleData(N(m, "q"))["enemies"]);
			On("GET", U + "/areas/{a}/quests/{q}/enemy_groups", (m, b) => BattleData(N(m, "q"))["enemy_groups"]);
			On("POST", U + "/areas/{a}/quests/{q}/battles/start", (m, b) => {
				JsonData r = Obj();
				r["exp_rate"] = 1;
				r["drop_medal_rate"] = 1;
				return r;
			});
			On("POST", U + "/areas/{a}/quests/{q}/battles/success", (m, b) => BattleSuccess(N(m, "a"), N(m, "q"), b));
			On("POST", U + "/areas/{a}/quests/{q}/battles/fail", (m, b) => Obj());

			// medals
			On("GET", U + "/medals", (m, b) => Clone(player["medals"]));
			On("GET", U + "/medals/{id}", (m, b) => Medal(N(m, "id")));
			On("POST", U + "/medals/{id}/abilities", (m, b) => LearnAbility(N(m, "id"), b));
			On("POST", U + "/medals/{id}/skills/{skill}", (m, b) => {
				JsonData medal = Medal(N(m, "id"));
				medal["current_skill_id"] = N(m, "skill");
				return medal;
			});
			On("POST", U + "/medals/{id}/rank_up", (m, b) => {
				JsonData r = Obj();
				// the medal one rank up (kept, so the later medal list shows it too)
				// (a new entry in the list: LitJson keeps a list's JSON text until the list itself changes)
				JsonData list = player["medals"];
				for (int i = 0; i < list.Count; i++)
				{
					if (Id(list[i]["id"]) != N(m, "id")) continue;
					JsonData o = Clone(list[i]);
					o["rarity"] = (int)Id(o["rarity"]) + 1;
					list[i] = o;
				}
				r["medal"] = Medal(N(m, "id"));
				r["items"] = Clone(player["items"]);
				return r;
			});

			// items, formations, presents, equips, gacha, ads
			On("GET", U + "/items", (m, b) => Clone(player["items"]));
			On("POST", U + "/items/sell", (m, b) => ItemsSpent(m, b, (int)Id(b["amount"]), true));
			On("POST", U + "/items/use", (m, b) => ItemsSpent(m, b, 1, false));
			On("GET", U + "/formations", (m, b) => Clone(player["formations"]));
			On("GET", U + "/present_boxes", (m, b) => Clone(player["presents"]));
			On("POST", U + "/present_boxes", (m, b) => {
				// "items"/"medals" are left out: the client applies the presents itself (webapi.md I9).
				JsonData r = Obj();
				r["user"] = User(m.Groups["key"].Value);
				return r;
			});
			On("GET", U + "/equips", (m, b) => Clone(player["equips"]));
			On("GET", U + "/equips/{id}", (m, b) => {
				JsonData equip = Clone(player["equips"][0]);
				equip["id"] = N(m, "id");
				return equip;
			});
			On("POST", U + "/equips/{id}", (m, b) => Obj());
			On("POST", U + "/gachas/{g}/draw", (m, b) => {
				JsonData r = Obj();
				r["type"] = 0;
				r["user"] = User(m.Groups["key"].Value);
				JsonData medals = Arr();
				medals.Add(Clone(player["medals"][0]));
				r["medals"] = medals;
				r["items"] = Clone(player["items"]);
				return r;
			});
			On("GET", "/api/gachas", (m, b) => Clone(player["gachas"]));
			On("POST", U + "/adcolony/transactions", (m, b) => {
				JsonData r = Obj();
				r["custom_id"] = 1;
				return r;
			});
			On("GET", U + "/adcolony/transactions/{id}", (m, b) => {
				JsonData r = Obj();
				r["status"] = 1;
				return r;
			});

			// master data by table (the "mock" hosts of the uncalled classes lead here too)
			On("GET", "/api/areas", (m, b) => Clone(world["areas"]));
			On("GET", "/api/areas/{a}", (m, b) => Find(world["areas"], N(m, "a")));
			On("GET", "/api/areas/{a}/quests", (m, b) => Quests(N(m, "a")));
			On("GET", "/api/areas/{a}/quests/{q}", (m, b) => Find(world["quests"], N(m, "q")));
			string[,] tables = {
				{ "/api/items", "item" }, { "/api/abilities", "ability" }, { "/api/ability_tree", "ability_group" },
				{ "/api/medals", "medal" }, { "/api/medal_level_ups", "medal_level_up" }, { "/api/medal_rank_ups", "medal_rank_up" },
				{ "/api/characters", "monster" }, { "/api/purchases", "purchase" }, { "/api/skill", "skill" },
				{ "/api/skill_offset", "skill_offset" }, { "/api/user_level_ups", "user_level_up" },
			};
			for (int i = 0; i < tables.GetLength(0); i++)
			{
				string table = tables[i, 1];
				On("GET", tables[i, 0], (m, b) => Clone(masters[table]));
			}

			On("POST", "/api/error", (m, b) => Obj());

			// server-hosted pages (web view)
			On("GET", "/informations/{key}", (m, b) => Page("お知らせ"));
			On("GET", "/inquiries/{key}", (m, b) => Page("お問い合わせ"));
			On("GET", "/htmlview/{page}", (m, b) => Page(m.Groups["page"].Value));
			On("GET", "/htmlview/{kind}/{page}", (m, b) => Page(m.Groups["page"].Value));
			On("GET", "/htmlview/{kind}/{list}/{page}", (m, b) => Page(m.Groups["page"].Value));

			// asset server
			On("GET", "/{rev}/android/" + PackageListFile, (m, b) => PackageList());
			On("GET", "/{rev}/android/{bundle}", (m, b) => BundleBytes(m.Groups["bundle"].Value));
		}

		// ---- replies built from the data ----

		/// <summary>The player, named by the key the request used, with a stamina recovery time from now.</summary>
		JsonData User(string key)
		{
			JsonData user = Clone(player["user"]);
			if (!string.IsNullOrEmpty(key)) user["identity_key"] = key;
			int missing = Math.Max(0, (int)Id(user["stamina_max"]) - (int)Id(user["stamina"]));
			user["stamina_recover_time"] = DateTime.UtcNow.AddSeconds(missing * 120).ToString("yyyyMMddHHmmss");
			return user;
		}

		JsonData UserAndItems(Match m)
		{
			JsonData r = Obj();
			r["user"] = User(m.Groups["key"].Value);
			r["items"] = Clone(player["items"]);
			return r;
		}

		/// <summary>The player and items after the request's item_id lost that many (a sale also pays its disposal price).</summary>
		JsonData ItemsSpent(Match m, JsonData b, int amount, bool sold)
		{
			JsonData r = UserAndItems(m);
			foreach (JsonData item in r["items"])
				if (Id(item["master_item_id"]) == Id(b["item_id"])) item["amount"] = (int)Id(item["amount"]) - amount;
			if (sold) r["user"]["gold"] = (int)Id(r["user"]["gold"]) + amount * (int)Id(Find(masters["item"], Id(b["item_id"]))["disposal_price"]);
			return r;
		}

		/// <summary>The player's medal with that id, or the first one renamed to it.</summary>
		JsonData Medal(long id)
		{
			JsonData medal = Find(player["medals"], id);
			if (medal == null)
			{
				medal = Clone(player["medals"][0]);
				medal["id"] = id;
			}
			return medal;
		}

		/// <summary>Sets the learned bit (rank, group_index, ability_index word, learned_bit) and spends the ability's
		/// AP (its consume_point, found through the master medal's ability groups); the medal is kept and returned.</summary>
		JsonData LearnAbility(long id, JsonData body)
		{
			JsonData list = player["medals"];
			for (int i = 0; i < list.Count; i++)
			{
				if (Id(list[i]["id"]) != id) continue;
				JsonData medal = Clone(list[i]);
				int rank = (int)Id(body["rank"]), group = (int)Id(body["group_index"]), word = (int)Id(body["ability_index"]);
				long bit = Id(body["learned_bit"]);
				JsonData words = medal["learned_abilities"][rank][group];
				while (words.Count <= word) words.Add(0);
				words[word] = Id(words[word]) | bit;
				int index = word * 32;
				while ((1L << (index % 32)) != bit) index++;
				JsonData groupIds = Find(masters["medal"], Id(medal["master_medal_id"]))["ability_groups"][rank];
				JsonData abilityGroup = Find(masters["ability_group"], Id(groupIds[group]));
				JsonData ability = Find(masters["ability"], Id(abilityGroup["master_ability_ids"][index]));
				medal["ability_point"] = (int)Id(medal["ability_point"]) - (int)Id(ability["consume_point"]);
				list[i] = medal;
				return Clone(medal);
			}
			return Medal(id);
		}

		static JsonData Find(JsonData list, long id)
		{
			foreach (JsonData o in list)
			{
				if (Id(o["id"]) == id) return Clone(o);
			}
			return null;
		}

		JsonData Quests(long areaId)
		{
			JsonData r = Arr();
			foreach (JsonData quest in world["quests"])
			{
				if (Id(quest["area_id"]) == areaId) r.Add(Clone(quest));
			}
			return r;
		}

		/// <summary>The enemy tables a quest needs: its groups, their enemies, formations and AIs.</summary>
		JsonData BattleData(long questId)
		{
			JsonData quest = Find(world["quests"], questId) ?? world["quests"][0];
			List<long> groupIds = new List<long>();
			GroupIds(quest["group_ids"], groupIds);
			List<long> enemyIds = new List<long>();
			JsonData groups = Arr(), enemies = Arr(), formations = Arr();
			foreach (JsonData group in world["enemy_groups"])
			{
				if (!groupIds.Contains(Id(group["id"]))) continue;
				groups.Add(Clone(group));
				foreach (long e in Ids(group["enemy_ids"]))
				{
					if (!enemyIds.Contains(e)) enemyIds.Add(e);
				}
			}
			foreach (JsonData enemy in world["enemies"])
			{
				if (enemyIds.Contains(Id(enemy["id"]))) enemies.Add(Clone(enemy));
			}
			foreach (JsonData formation in world["enemy_formations"])
			{
				if (groupIds.Contains(Id(formation["group_id"]))) formations.Add(Clone(formation));
			}
			JsonData ais = Arr();
			foreach (JsonData ai in world["enemy_ais"])
			{
				if (enemyIds.Contains(Id(ai["master_enemy_id"]))) ais.Add(Clone(ai));
			}
			JsonData r = Obj();
			r["enemies"] = enemies;
			r["enemy_groups"] = groups;
			r["enemy_formations"] = formations;
			r["enemy_ais"] = ais;
			return r;
		}

		/// <summary>The enemy group ids of a quest's "group_ids": per stage, (group id, rate) pairs.</summary>
		static void GroupIds(JsonData d, List<long> ids)
		{
			if (d == null) return;
			if (!d.IsArray)
			{
				if (!ids.Contains(Id(d))) ids.Add(Id(d));
				return;
			}
			if (d.Count > 0 && !d[0].IsArray && d.Count == 2 && d[1] != null && !d[1].IsArray)
			{
				// a (group id, rate) pair
				GroupIds(d[0], ids);
				return;
			}
			foreach (JsonData x in d) GroupIds(x, ids);
		}

		static List<long> Ids(JsonData list)
		{
			List<long> ids = new List<long>();
			if (list == null) return ids;
			if (list.IsString)
			{
				foreach (string s in ((string)list).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) ids.Add(long.Parse(s.Trim()));
				return ids;
			}
			foreach (JsonData x in list) ids.Add(Id(x));
			return ids;
		}

		/// <summary>The quest success reply: echoes what the client sent, with "areaId"/"questId" from the URL
		/// (camelCase, as BattleResult reads them), a new medal per dropped master medal id, the formations and areas.</summary>
		JsonData BattleSuccess(long areaId, long questId, JsonData body)
		{
			JsonData r = Obj();
			r["areaId"] = areaId;
			r["questId"] = questId;
			r["rating"] = Has(body, "rating") ? (int)Id(body["rating"]) : 1;
			r["exp"] = Has(body, "exp") ? (int)Id(body["exp"]) : 0;
			r["gold"] = Has(body, "gold") ? (int)Id(body["gold"]) : 0;
			foreach (string k in new[] { "user_medal_ids", "enemy_group_ids", "item_ids", "medal_ids" })
			{
				JsonData ids = Arr();
				if (Has(body, k)) foreach (long id in Ids(body[k])) ids.Add(id);
				r[k] = ids;
			}
			JsonData medals = Arr();
			long newId = 1000;
			foreach (JsonData masterMedalId in r["medal_ids"])
			{
				JsonData medal = Clone(player["medals"][0]);
				medal["id"] = newId++;
				medal["master_medal_id"] = Id(masterMedalId);
				medal["unite_count"] = 0;
				// a medal the player owns already is united into it: the reply names the new count and the owned
				// medal's values before the unite with each gain (10 %, at least 1)
				foreach (JsonData owned in player["medals"])
				{
					if (Id(owned["master_medal_id"]) != Id(masterMedalId)) continue;
					JsonData unite = Obj();
					unite["unite_count"] = owned["unite_count"];
					unite["unite_count_add"] = 1;
					foreach (string k in new[] { "life", "attack", "defense", "agility", "intelligence" })
					{
						unite[k] = owned[k];
						unite[k + "_add"] = Math.Max(1, (int)Id(owned[k]) / 10);
					}
					medal["unite_count"] = (int)Id(owned["unite_count"]) + 1;
					medal["unite"] = unite;
				}
				medals.Add(medal);
			}
			r["medals"] = medals;
			// the formations the quest teaches (its "formation_ids"), from the player's data
			JsonData formations = Arr();
			JsonData quest = Find(world["quests"], questId);
			if (quest != null && Has(quest, "formation_ids"))
				foreach (long id in Ids(quest["formation_ids"])) formations.Add(Clone(Find(player["formations"], id)));
			r["formations"] = formations;
			r["areas"] = Clone(world["areas"]);
			return r;
		}

		static string Page(string title)
		{
			return "<html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body><h1>" + title + "</h1><p>GameServer stand-in page.</p></body></html>";
		}
	}
}
