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

		// data/*.json; the players and world are the run's state, which the requests change as the server would
		JsonData system, masters, world, assets, newPlayer;
		// the player a request names by its identity key: one registered in this run (from new_player.json), else
		// player.json's (user-1)
		JsonData player, firstPlayer;
		readonly Dictionary<string, JsonData> players = new Dictionary<string, JsonData>();

		void LoadData()
		{
			system = ReadJson("system.json");
			masters = ReadJson("masters.json");
			firstPlayer = ReadJson("player.json");
			newPlayer = ReadJson("new_player.json");
			world = ReadJson("world.json");
			assets = ReadJson("assets.json");
		}

		JsonData ReadJson(string file)
		{
			string path = overrideDir != null && File.Exists(Path.Combine(overrideDir, file)) ? Path.Combine(overrideDir, file) : Path.Combine(dataDir, file);
			return JsonMapper.ToObject(File.ReadAllText(path));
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
				if (!m.Success) continue;
				JsonData named;
				player = players.TryGetValue(m.Groups["key"].Value, out named) ? named : firstPlayer;
				return route.handler(m, body);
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
					o[table] = Clone(masters[table]);
					r.Add(o);
				}
				return r;
			});

			// users
			On("POST", "/api/users", (m, b) => {
				// a new identity key is a new player, with a new player's data
				string key = Has(b, "identity_key") && b["identity_key"] != null ? (string)b["identity_key"] : null;
				if (!string.IsNullOrEmpty(key))
				{
					if (!players.ContainsKey(key)) players[key] = Clone(newPlayer);
					player = players[key];
				}
				JsonData user = player["user"];
				foreach (string k in new[] { "name", "majo_name", "miru_name" })
				{
					if (Has(b, k) && b[k] != null) user[k] = (string)b[k];
				}
				JsonData r = User(key);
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
			// the hourly bonus is claimed: its medals are given, and it is not offered again
			On("GET", U + "/mypages/login_bonus", (m, b) => {
				JsonData r = Obj();
				JsonData medals = Arr();
				if (player["login_bonus_hourlies"].Count > 0)
					foreach (long id in Ids(player["login_bonus_medal_ids"])) medals.Add(GiveMedal(id));
				player["login_bonus_hourlies"] = Arr();
				r["user"] = User(m.Groups["key"].Value);
				r["items"] = Clone(player["items"]);
				r["medals"] = medals;
				return r;
			});

			// areas and quests (an area or quest not in the data is an error answer)
			On("GET", U + "/areas", (m, b) => Clone(world["areas"]));
			On("GET", U + "/areas/materials/{item}", (m, b) => {
				// the areas whose quests drop that item
				JsonData r = Arr();
				foreach (JsonData area in world["areas"])
				{
					if (!Quests(Id(area["id"])).Exists(q => Ids(q["items"]).Contains(N(m, "item")))) continue;
					JsonData o = Obj();
					o["id"] = Clone(area["id"]);
					o["name"] = Clone(area["name"]);
					r.Add(o);
				}
				return r;
			});
			On("GET", U + "/areas/{a}/quests", (m, b) => QuestList(N(m, "a")));
			On("GET", U + "/areas/{a}/quests/{q}", (m, b) => BattleData(N(m, "a"), N(m, "q")));
			On("GET", U + "/areas/{a}/quests/{q}/enemies", (m, b) => Part(BattleData(N(m, "a"), N(m, "q")), "enemies"));
			On("GET", U + "/areas/{a}/quests/{q}/enemy_groups", (m, b) => Part(BattleData(N(m, "a"), N(m, "q")), "enemy_groups"));
			On("POST", U + "/areas/{a}/quests/{q}/battles/start", (m, b) => {
				JsonData quest = Quest(N(m, "a"), N(m, "q"));
				if (quest == null) return null;
				// the quest's stamina is spent; its rates are the quest's own
				JsonData user = player["user"];
				user["stamina"] = Math.Max(0, Int(user["stamina"]) - Int(quest["stamina"]));
				JsonData r = Obj();
				r["exp_rate"] = Clone(quest["exp_rate"]);
				r["drop_medal_rate"] = Clone(quest["drop_medal_rate"]);
				return r;
			});
			On("POST", U + "/areas/{a}/quests/{q}/battles/success", (m, b) => BattleSuccess(N(m, "a"), N(m, "q"), b));
			On("POST", U + "/areas/{a}/quests/{q}/battles/fail", (m, b) => Quest(N(m, "a"), N(m, "q")) == null ? null : Obj());

			// medals (a medal the player does not own is an error answer)
			On("GET", U + "/medals", (m, b) => Clone(player["medals"]));
			On("GET", U + "/medals/{id}", (m, b) => Clone(Entry(player["medals"], N(m, "id"))));
			On("POST", U + "/medals/{id}/abilities", (m, b) => LearnAbility(N(m, "id"), b));
			On("POST", U + "/medals/{id}/skills/{skill}", (m, b) => {
				JsonData medal = Entry(player["medals"], N(m, "id"));
				if (medal == null) return null;
				medal["current_skill_id"] = N(m, "skill");
				return Clone(medal);
			});
			On("POST", U + "/medals/{id}/rank_up", (m, b) => {
				JsonData medal = Entry(player["medals"], N(m, "id"));
				if (medal == null) return null;
				// one rank up, for the materials the master data asks at the medal's rank (refused when they are short)
				int rarity = Int(medal["rarity"]);
				JsonData rankUp = Entry(masters["medal_rank_up"], Id(medal["master_medal_id"]), "master_medal_id");
				JsonData materials = rankUp != null && rarity - 1 < rankUp["materials"].Count ? rankUp["materials"][rarity - 1] : null;
				if (materials != null)
				{
					foreach (JsonData material in materials)
					{
						JsonData item = Entry(player["items"], Id(material[0]), "master_item_id");
						if (item == null || Int(item["amount"]) < Int(material[1])) return null;
					}
					foreach (JsonData material in materials) AddItem(Id(material[0]), -Int(material[1]));
				}
				medal["rarity"] = rarity + 1;
				JsonData r = Obj();
				r["medal"] = Clone(medal);
				r["items"] = Clone(player["items"]);
				return r;
			});

			// items, formations, presents, equips, gacha, ads
			On("GET", U + "/items", (m, b) => Clone(player["items"]));
			On("POST", U + "/items/sell", (m, b) => {
				// a sale pays the item's disposal price
				int amount = Int(b["amount"]);
				AddItem(Id(b["item_id"]), -amount);
				player["user"]["gold"] = Int(player["user"]["gold"]) + amount * Int(Entry(masters["item"], Id(b["item_id"]))["disposal_price"]);
				return UserAndItems(m);
			});
			On("POST", U + "/items/use", (m, b) => {
				// a recovery item (master type 1, スタミナを全回復する) fills the stamina
				AddItem(Id(b["item_id"]), -1);
				if (Int(Entry(masters["item"], Id(b["item_id"]))["type"]) == 1) player["user"]["stamina"] = Int(player["user"]["stamina_max"]);
				return UserAndItems(m);
			});
			On("GET", U + "/formations", (m, b) => Clone(player["formations"]));
			On("GET", U + "/present_boxes", (m, b) => Clone(player["presents"]));
			On("POST", U + "/present_boxes", (m, b) => {
				// the presents named leave the box for the player's data; "items"/"medals" are left out of the
				// reply: the client applies the presents itself
				JsonData kept = Arr();
				List<long> ids = Has(b, "present_box_ids") ? Ids(b["present_box_ids"]) : new List<long>();
				foreach (JsonData present in player["presents"])
				{
					if (ids.Contains(Id(present["id"]))) Receive(present);
					else kept.Add(present);
				}
				player["presents"] = kept;
				JsonData r = Obj();
				r["user"] = User(m.Groups["key"].Value);
				return r;
			});
			On("GET", U + "/equips", (m, b) => Clone(player["equips"]));
			On("GET", U + "/equips/{id}", (m, b) => Clone(Entry(player["equips"], N(m, "id"))));
			On("POST", U + "/equips/{id}", (m, b) => {
				JsonData equip = Entry(player["equips"], N(m, "id"));
				if (equip == null) return null;
				foreach (string k in new[] { "main_medal_id", "sub_medal_1_id", "sub_medal_2_id", "sub_medal_3_id" })
				{
					if (Has(b, k)) equip[k] = Id(b[k]);
				}
				return Obj();
			});
			On("POST", U + "/gachas/{g}/draw", (m, b) => {
				JsonData gacha = Entry(player["gachas"], N(m, "g"));
				if (gacha == null) return null;
				JsonData r = Obj();
				r["type"] = 0;
				JsonData medals = Arr();
				medals.Add(GiveMedal(Id(gacha["master_medal_id"])));
				r["medals"] = medals;
				r["user"] = User(m.Groups["key"].Value);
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
			On("GET", "/api/areas/{a}", (m, b) => Clone(Entry(world["areas"], N(m, "a"))));
			On("GET", "/api/areas/{a}/quests", (m, b) => QuestList(N(m, "a")));
			On("GET", "/api/areas/{a}/quests/{q}", (m, b) => Clone(Quest(N(m, "a"), N(m, "q"))));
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

		// ---- the player's data and the replies built from it ----

		static readonly string[] Stats = { "life", "attack", "defense", "agility", "intelligence" };

		/// <summary>The player, named by the key the request used; stamina is full again 120 s a missing point from now.</summary>
		JsonData User(string key)
		{
			JsonData user = Clone(player["user"]);
			if (!string.IsNullOrEmpty(key)) user["identity_key"] = key;
			int missing = Math.Max(0, Int(user["stamina_max"]) - Int(user["stamina"]));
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

		/// <summary>The player's items of that master item change by amount.</summary>
		void AddItem(long masterItemId, int amount)
		{
			JsonData item = Entry(player["items"], masterItemId, "master_item_id");
			if (item != null)
			{
				item["amount"] = Int(item["amount"]) + amount;
				return;
			}
			item = Obj();
			item["master_item_id"] = masterItemId;
			item["amount"] = amount;
			player["items"].Add(item);
		}

		/// <summary>A present received: its medal, items, gold, rings or jewels go to the player.</summary>
		void Receive(JsonData present)
		{
			string[] keys = { null, null, null, "gold", "ring", "paid_point", "paid_point" };
			int type = Int(present["type"]), amount = Int(present["amount"]);
			if (type == 1) for (int i = 0; i < amount; i++) GiveMedal(Id(present["medal_id"]));
			else if (type == 2) AddItem(Id(present["item_id"]), amount);
			else if (type < keys.Length && keys[type] != null) player["user"][keys[type]] = Int(player["user"][keys[type]]) + amount;
		}

		/// <summary>
		/// A medal of that master medal given to the player (a drop, a bonus, a present, a gacha). The player's own medal of
		/// that master medal, if there is one, takes it in (a unite): the reply names that medal after it, with "unite"
		/// holding its values before and the gains the data gives ("unites"). Otherwise the data's new medal of that master
		/// medal ("medals", unite count 0) joins the player's medals, with a "unite" of no gains.
		/// </summary>
		JsonData GiveMedal(long masterMedalId)
		{
			JsonData owned = Entry(player["medals"], masterMedalId, "master_medal_id");
			JsonData gains = owned != null ? Entry(world["unites"], masterMedalId, "master_medal_id") : null;
			if (owned == null)
			{
				owned = Clone(Entry(world["medals"], masterMedalId, "master_medal_id"));
				long id = 0;
				foreach (JsonData medal in player["medals"]) id = Math.Max(id, Id(medal["id"]));
				owned["id"] = id + 1;
				player["medals"].Add(owned);
			}
			JsonData unite = Obj();
			unite["unite_count"] = Int(owned["unite_count"]);
			unite["unite_count_add"] = gains == null ? 0 : Int(gains["unite_count_add"]);
			owned["unite_count"] = Int(owned["unite_count"]) + Int(unite["unite_count_add"]);
			foreach (string k in Stats)
			{
				unite[k] = Int(owned[k]) + Int(owned["unite_" + k]);
				unite[k + "_add"] = gains == null ? 0 : Int(gains[k + "_add"]);
				owned["unite_" + k] = Int(owned["unite_" + k]) + Int(unite[k + "_add"]);
			}
			JsonData r = Clone(owned);
			r["unite"] = unite;
			return r;
		}

		/// <summary>Sets the learned bit (rank, group_index, ability_index word, learned_bit) and spends the ability's
		/// AP (its consume_point, found through the master medal's ability groups).</summary>
		JsonData LearnAbility(long id, JsonData body)
		{
			JsonData medal = Entry(player["medals"], id);
			if (medal == null) return null;
			int rank = Int(body["rank"]), group = Int(body["group_index"]), word = Int(body["ability_index"]);
			long bit = Id(body["learned_bit"]);
			JsonData words = medal["learned_abilities"][rank][group];
			while (words.Count <= word) words.Add(0);
			words[word] = Id(words[word]) | bit;
			int index = word * 32;
			while ((1L << (index % 32)) != bit) index++;
			JsonData groupIds = Entry(masters["medal"], Id(medal["master_medal_id"]))["ability_groups"][rank];
			JsonData abilityGroup = Entry(masters["ability_group"], Id(groupIds[group]));
			JsonData ability = Entry(masters["ability"], Id(abilityGroup["master_ability_ids"][index]));
			medal["ability_point"] = Int(medal["ability_point"]) - Int(ability["consume_point"]);
			return Clone(medal);
		}

		/// <summary>The entry of a list whose key (by default "id") has that id: the data itself, not a copy; or null.</summary>
		static JsonData Entry(JsonData list, long id, string key = "id")
		{
			foreach (JsonData o in list)
			{
				if (Has(o, key) && Id(o[key]) == id) return o;
			}
			return null;
		}

		/// <summary>The quests of an area, as data entries.</summary>
		List<JsonData> Quests(long areaId)
		{
			List<JsonData> r = new List<JsonData>();
			foreach (JsonData quest in world["quests"])
			{
				if (Id(quest["area_id"]) == areaId) r.Add(quest);
			}
			return r;
		}

		/// <summary>An area's quest list, or null for an area not in the data.</summary>
		JsonData QuestList(long areaId)
		{
			if (Entry(world["areas"], areaId) == null) return null;
			JsonData r = Arr();
			foreach (JsonData quest in Quests(areaId)) r.Add(Clone(quest));
			return r;
		}

		/// <summary>The quest of that area with that id (the data itself), or null.</summary>
		JsonData Quest(long areaId, long questId)
		{
			return Quests(areaId).Find(q => Id(q["id"]) == questId);
		}

		static JsonData Part(JsonData d, string key)
		{
			return d == null ? null : d[key];
		}

		/// <summary>The enemy tables a quest needs: its groups, their enemies, formations and AIs; null for a quest not in the data.</summary>
		JsonData BattleData(long areaId, long questId)
		{
			JsonData quest = Quest(areaId, questId);
			if (quest == null) return null;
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

		/// <summary>The quest success: the player gains the reported exp, gold, items and medals (GiveMedal), each party medal
		/// the exp (AddMedalExp) and the quest its record. The reply echoes what the client sent, with "areaId"/"questId"
		/// from the URL (camelCase, as BattleResult reads them), the medals given, the formations the quest teaches and the
		/// areas.</summary>
		JsonData BattleSuccess(long areaId, long questId, JsonData body)
		{
			JsonData quest = Quest(areaId, questId);
			if (quest == null) return null;
			JsonData r = Obj();
			r["areaId"] = areaId;
			r["questId"] = questId;
			r["rating"] = Has(body, "rating") ? Int(body["rating"]) : 1;
			r["exp"] = Has(body, "exp") ? Int(body["exp"]) : 0;
			r["gold"] = Has(body, "gold") ? Int(body["gold"]) : 0;
			foreach (string k in new[] { "user_medal_ids", "enemy_group_ids", "item_ids", "medal_ids" })
			{
				JsonData ids = Arr();
				if (Has(body, k)) foreach (long id in Ids(body[k])) ids.Add(id);
				r[k] = ids;
			}
			JsonData user = player["user"];
			user["exp"] = Int(user["exp"]) + Int(r["exp"]);
			foreach (long id in Ids(r["user_medal_ids"])) AddMedalExp(Entry(player["medals"], id), Int(r["exp"]));
			user["gold"] = Int(user["gold"]) + Int(r["gold"]);
			foreach (long id in Ids(r["item_ids"])) AddItem(id, 1);
			JsonData medals = Arr();
			foreach (long id in Ids(r["medal_ids"])) medals.Add(GiveMedal(id));
			r["medals"] = medals;
			quest["play_count"] = Int(quest["play_count"]) + 1;
			quest["evaluation"] = Math.Max(Int(quest["evaluation"]), Int(r["rating"]));
			quest["is_clear"] = true;
			// the formations the quest teaches (its "formation_ids"), from the player's data
			JsonData formations = Arr();
			if (Has(quest, "formation_ids"))
				foreach (long id in Ids(quest["formation_ids"])) formations.Add(Clone(Entry(player["formations"], id)));
			r["formations"] = formations;
			r["areas"] = Clone(world["areas"]);
			return r;
		}

		/// <summary>The client's level maximum per rank (ConstData.RANK_LEVEL_MAX_TABLE).</summary>
		static readonly int[] RankLevelMax = { 0, 25, 50, 75, 100, 130, 160 };

		/// <summary>A party medal gains the battle's exp as the Result counts it: levels from the medal_level_up master while
		/// the exp reaches the next level's, up to the rank's level maximum, where the exp stops at the next level's.</summary>
		void AddMedalExp(JsonData medal, int add)
		{
			if (medal == null) return;
			int max = RankLevelMax[Int(medal["rarity"])], level = Int(medal["level"]), exp = Int(medal["exp"]);
			Func<int, int> levelExp = l => Int(Entry(masters["medal_level_up"], l, "level")["exp"]);
			int gained = exp + add;
			while (level < max && gained >= levelExp(level + 1)) level++;
			medal["level"] = level;
			medal["exp"] = level >= max ? Math.Min(gained, Math.Max(exp, levelExp(level + 1))) : gained;
		}

		static string Page(string title)
		{
			return "<html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body><h1>" + title + "</h1><p>GameServer stand-in page.</p></body></html>";
		}
	}
}
