// Stand-in for the game's server: the missions (their list, a battle's start, redraws and result)
// and the box (teams, favourites, smelting). A mission's dungeon is its DungeonData in
// Data/dungeons.json, dealt the player's selected team; a win marks the mission passed and gives
// the mission's "reward" (RewardData) from Data/missions.json, plus the pieces of the chests got.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	void addMissionRoutes()
	{
		routes["mission/getMissionData"] = call =>
		{
			Account a = call.account;
			return missionData();
		};

		routes["mission/playMission"] = call =>
		{
			Account a = call.account;
			string type = call.text("missionType"), groupId = call.text("groupId"), missionId = call.text("missionId");
			JObject group = missions[type] == null ? null : missions[type].Children<JObject>().FirstOrDefault(g => (string)g["groupId"] == groupId);
			JObject mission = group == null ? null : group["subMissions"].Children<JObject>().FirstOrDefault(m => (string)m["missionId"] == missionId);
			if (mission == null || dungeons[missionId] == null) throw new Refusal("400", "no mission " + type + "/" + groupId + "/" + missionId);

			JObject dungeon = (JObject)dungeons[missionId].DeepClone();
			JToken team = a.box["teams"][(int)a.box["selectedTeam"]];
			JArray leaders = new JArray((string)team["leader"]["chessId"]);
			string supportLeader = call.form["supportLeader"];
			if (!string.IsNullOrEmpty(supportLeader)) leaders.Add(supportLeader);
			dungeon["heroLeaderList"] = leaders;
			dungeon["heroChessmanList"] = new JArray(team["member"].Select(m => (string)m["chessId"]));

			// The stamina the client shows and pays: an event running now may set it in its "outer".
			JToken ev = group["events"]?.FirstOrDefault(e => (DateTime)e["startDate"] <= now && now <= (DateTime)e["endDate"]);
			JToken cost = ev?["subMissions"]?[missionId]?["outer"]?["stamina"] ?? mission["stamina"];
			a.player["lastStamina"] = Math.Max(0f, stamina(a) - (int)cost);
			a.player["lastPlayTime"] = now;
			record(a, type, groupId, missionId, "played");

			string battleId = Guid.NewGuid().ToString("N");
			battles[battleId] = new Battle { account = a, missionType = type, groupId = groupId, mission = mission, dungeon = dungeon, redrawCount = (int)dungeon["redrawCount"] };
			return new JObject { ["battleId"] = battleId, ["dungeonData"] = dungeon };
		};

		routes["mission/verifyResult"] = call =>
		{
			Battle battle = battleOf(call);
			if (battle.verified) throw new Refusal("20004", "the result was sent before");
			battle.verified = true;
			Account a = battle.account;
			JObject reward = new JObject();
			if (call.text("status") == "Win")
			{
				string missionId = (string)battle.mission["missionId"];
				record(a, battle.missionType, battle.groupId, missionId, "passed");
				reward["mission"] = battle.mission["reward"] == null ? new JObject() : battle.mission["reward"].DeepClone();
				reward["drop"] = chestReward(battle.dungeon["dropChest"], call.form["drop"]);
				reward["special"] = chestReward(battle.dungeon["specialChest"], call.form["special"]);
				foreach (JProperty r in reward.Properties()) give(a, (JObject)r.Value);
			}
			return new JObject { ["player"] = playerOut(a), ["reward"] = reward };
		};

		// The free redraw: the battle's count goes from below 0 to 0.
		routes["mission/battleRedraw"] = call =>
		{
			Battle battle = battleOf(call);
			battle.redrawCount = Math.Max(0, battle.redrawCount);
			return battle.redrawCount;
		};

		// A redraw for coins, priced by the battle's count in coinCostRedraw (tier 1 from count 0).
		routes["mission/coinRedraw"] = call =>
		{
			Battle battle = battleOf(call);
			JArray costs = (JArray)settings["coinCostRedraw"];
			int tier = Math.Max(1, battle.redrawCount);
			if (tier > costs.Count) throw new Refusal("400", "no redraw left");
			spend(battle.account, "coin", (int)costs[tier - 1], "400");
			battle.redrawCount = tier + 1;
			return new JObject { ["coin"] = battle.account.player["coin"], ["redrawCount"] = battle.redrawCount };
		};

		routes["team/changeSelectedTeam"] = call =>
		{
			Account a = call.account;
			int index = call.number("teamIndex");
			if (index < 0 || index >= ((JArray)a.box["teams"]).Count) throw new Refusal("400", "no team " + index);
			a.box["selectedTeam"] = index;
			return null;
		};

		routes["team/editTeam"] = call =>
		{
			Account a = call.account;
			int index = call.number("teamIndex");
			JArray teams = (JArray)a.box["teams"];
			if (index < 0 || index > teams.Count) throw new Refusal("400", "no team " + index);
			JObject team = new JObject
			{
				["leader"] = piece(a, call.text("leader")).DeepClone(),
				["member"] = new JArray(call.list("member").Select(id => piece(a, id).DeepClone())),
			};
			if (index == teams.Count) teams.Add(team);
			else teams[index] = team;
			return playerOut(a)["_box"];
		};

		// The favourites must be of this player and in its box, else 40203.
		routes["box/updateFavor"] = call =>
		{
			Account a = call.account;
			string[] favorites = call.list("favorChesspieces");
			if (call.number("displayId") != a.displayId) throw new Refusal("40203", "the favourites are another player's");
			JObject[] pieces = a.box["chesspieces"].Children<JObject>().ToArray();
			if (favorites.Any(id => !pieces.Any(p => (string)p["_id"] == id))) throw new Refusal("40203", "a favourite is not in the box");
			foreach (JObject p in pieces) p["favorite"] = favorites.Contains((string)p["_id"]);
			return null;
		};

		// Fuses the pieces for sell x rarity x smeltCostFactor coins each (rounded up), as the
		// client shows the cost, into a unit of the dictionary picked at random.
		routes["smelt/smelt"] = call =>
		{
			Account a = call.account;
			JObject[] materials = materialsOf(a, call);
			int cost = materials.Sum(p =>
			{
				JObject data = chessman((string)p["chessId"]);
				return (int)Math.Ceiling((int)data["sell"] * (int)data["rarity"] * (float)settings["smeltCostFactor"]);
			});
			spend(a, "coin", cost, "400");
			foreach (JObject p in materials) p.Remove();
			string[] units = ((JObject)chessmen["dictionary"]).Properties().Where(c => (string)c.Value["type"] == "Unit").Select(c => c.Name).ToArray();
			newPiece(a, units[random.Next(units.Length)]);
			return playerOut(a);
		};

		// Fuses the recipe's materials (Data/smelt.json) into its target for the recipe's coins.
		routes["smelt/specialSmelt"] = call =>
		{
			Account a = call.account;
			string targetId = call.text("targetId");
			JObject recipe = smelt["result"].Children<JObject>().FirstOrDefault(r => (string)r["targetId"] == targetId);
			if (recipe == null) throw new Refusal("400", "no recipe for " + targetId);
			JObject[] materials = materialsOf(a, call);
			IEnumerable<string> given = materials.Select(p => (string)p["chessId"]).OrderBy(id => id, StringComparer.Ordinal);
			if (!given.SequenceEqual(recipe["material"].Select(m => (string)m).OrderBy(id => id, StringComparer.Ordinal))) throw new Refusal("400", "not the recipe's materials");
			spend(a, "coin", (int)recipe["cost"], "400");
			foreach (JObject p in materials) p.Remove();
			newPiece(a, targetId);
			return playerOut(a);
		};
	}

	/// <summary>PlayerMissionData: the groups of Data/missions.json, kept by the client for an hour.</summary>
	JObject missionData()
	{
		JObject result = (JObject)missions.DeepClone();
		result["expired"] = now.AddHours(1);
		return result;
	}

	/// <summary>Adds a mission to the "played" or "passed" list of its group in the player's achievements.</summary>
	void record(Account a, string type, string groupId, string missionId, string list)
	{
		if (a.achievement[type] == null || a.achievement[type].Type != JTokenType.Array) a.achievement[type] = new JArray();
		JArray groups = (JArray)a.achievement[type];
		JObject entry = groups.Children<JObject>().FirstOrDefault(g => (string)g["groupId"] == groupId);
		if (entry == null)
		{
			entry = new JObject { ["groupId"] = groupId, ["allPassed"] = false, ["passed"] = new JArray(), ["played"] = new JArray() };
			groups.Add(entry);
		}
		JArray ids = (JArray)entry[list];
		if (!ids.Any(id => (string)id == missionId)) ids.Add(missionId);
		JObject group = missions[type].Children<JObject>().First(g => (string)g["groupId"] == groupId);
		entry["allPassed"] = group["subMissions"].All(m => entry["passed"].Any(id => (string)id == (string)m["missionId"]));
	}

	Battle battleOf(Call call)
	{
		Account a = call.account;
		Battle battle;
		if (!battles.TryGetValue(call.text("battleId"), out battle) || battle.account != a) throw new Refusal("400", "no battle " + call.text("battleId"));
		return battle;
	}

	/// <summary>The pieces of the chests got: flags "1" or "0", comma-joined, one a chest.</summary>
	static JObject chestReward(JToken chests, string flags)
	{
		JArray pieces = new JArray();
		string[] got = (flags ?? "").Split(',');
		if (chests != null && chests.Type == JTokenType.Array)
			for (int i = 0; i < got.Length && i < ((JArray)chests).Count; ++i)
				if (got[i] == "1") pieces.Add(chests[i]["chessId"]);
		return new JObject { ["chesspieces"] = pieces };
	}

	/// <summary>The box's pieces named in "chesspieces", each once.</summary>
	JObject[] materialsOf(Account a, Call call)
	{
		string[] ids = call.list("chesspieces");
		if (ids.Length == 0 || ids.Distinct().Count() != ids.Length) throw new Refusal("400", "chesspieces must name distinct pieces");
		return ids.Select(id => piece(a, id)).ToArray();
	}
}
