// Stand-in for the game's server: the account paths (server settings, token, new account,
// transfer) and the player's own paths (name, player data, box space, stamina, gift codes,
// tutorial). The player's data is PlayerData's JSON; the box is sent with vChesspieces equal to
// chesspieces, the copy the client works on.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	void addAccountRoutes()
	{
		routes["auth/getServerSetting"] = call =>
		{
			JObject result = (JObject)settings.DeepClone();
			result["serverTime"] = now;
			return result;
		};

		// An account the server doesn't know (no client id or key yet) is answered with NoAccount.
		routes["auth/getToken"] = call =>
		{
			string clientId = call.form["clientId"], key = call.form["key"];
			Account a = accounts.FirstOrDefault(x => !string.IsNullOrEmpty(clientId) && x.clientId == clientId && x.key == key);
			if (a == null) throw new Refusal(NoAccount, null, "no account for this client");
			return session(a);
		};

		// The new account's transfer code waits in its messages. While needLoginKey is set, no login
		// key is valid: every one is refused with the client's code "000008".
		routes["auth/createAccount"] = call =>
		{
			if ((bool)settings["needLoginKey"]) throw new Refusal("000008", "no login key is valid");
			Account a = new Account();
			a.player = (JObject)playerTemplate.DeepClone();
			a.player["playerName"] = call.text("playerName");
			a.player["displayId"] = 100000001 + accounts.Count;
			a.transferCode = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
			a.friendLimit = (int)rules["friendLimit"];
			a.messages.Add(message(a, "TransferCode", null, "Transfer code", a.transferCode));
			accounts.Add(a);
			return keys(a);
		};

		// The account moves to the device that asks: its old client id and key stop working.
		routes["auth/transfer"] = call =>
		{
			int displayId;
			int.TryParse(call.text("displayId").Replace(",", "").Trim(), out displayId);
			Account a = accountOf(displayId);
			if (a == null) throw new Refusal("202", "no player " + call.text("displayId"));
			if (a.transferCode != call.text("transferCode").Trim().ToUpperInvariant()) throw new Refusal("203", "wrong transfer code");
			return keys(a);
		};

		routes["setPlayerName"] = call =>
		{
			Account a = call.account;
			a.player["playerName"] = call.text("playerName");
			return (string)a.player["playerName"];
		};

		routes["getPlayerData"] = call =>
		{
			Account a = call.account;
			return new JObject { ["player"] = playerOut(a), ["missionData"] = missionData() };
		};

		routes["extendBox"] = call =>
		{
			Account a = call.account;
			if ((int)a.box["extendTimes"] >= (int)settings["maxBoxExtendTime"]) throw new Refusal("10501", "the box can't grow more");
			spend(a, "gem", (int)settings["gemCostBox"], "10502");
			a.box["space"] = (int)a.box["space"] + (int)rules["boxSpacePerExtend"];
			a.box["extendTimes"] = (int)a.box["extendTimes"] + 1;
			return playerOut(a);
		};

		routes["player/freeRechargeStamina"] = call =>
		{
			Account a = call.account;
			if (stamina(a) >= (float)a.player["maxStamina"]) throw new Refusal("10601", "stamina is full");
			if ((DateTime)a.player["lastFreeRechargeTime"] >= previousNewDate()) throw new Refusal("10602", "the free recharge was used today");
			a.player["lastStamina"] = a.player["maxStamina"];
			a.player["lastPlayTime"] = now;
			a.player["lastFreeRechargeTime"] = now;
			return playerOut(a);
		};

		routes["player/addStamina"] = call =>
		{
			Account a = call.account;
			int amount = call.number("stamina");
			if (amount != 10 && amount != 50) throw new Refusal("400", "stamina is 10 or 50");
			float current = stamina(a);
			if (current >= (float)a.player["maxStamina"]) throw new Refusal("10703", "stamina is full");
			spend(a, "gem", (int)settings[amount == 10 ? "gemCostAddStamina10" : "gemCostAddStamina50"], "10702");
			a.player["lastStamina"] = current + amount;
			a.player["lastPlayTime"] = now;
			return playerOut(a);
		};

		// No gift codes are kept.
		routes["key/checkGiftCode"] = call =>
		{
			Account a = call.account;
			throw new Refusal("130101", "no gift code " + call.text("giftCode"));
		};
		routes["key/useGiftCode"] = routes["key/checkGiftCode"];

		routes["player/finishTutorial"] = call =>
		{
			Account a = call.account;
			int index = call.number("finishedIndex");
			JArray tutorial = (JArray)a.achievement["tutorial"];
			if (index < 0 || index >= tutorial.Count) throw new Refusal("400", "no tutorial " + index);
			tutorial[index] = true;
			JObject reward = (JObject)rules["tutorialRewards"][index].DeepClone();
			give(a, reward);
			return new JObject { ["player"] = playerOut(a), ["reward"] = reward };
		};

		routes["player/setFirstLeader"] = call =>
		{
			Account a = call.account;
			string leaderId = call.text("leaderId");
			JObject data = chessman(leaderId);
			if (data == null || (string)data["type"] != "Leader") throw new Refusal("400", "no leader " + leaderId);
			a.box["teams"][0]["leader"] = newPiece(a, leaderId).DeepClone();
			a.achievement["firstLeaderSelected"] = true;
			return playerOut(a);
		};

		routes["player/tryFirstPoke"] = call =>
		{
			Account a = call.account;
			JArray choices = (JArray)rules["firstPoke"];
			a.achievement["firstPoke"] = choices[random.Next(choices.Count)];
			return new JObject { ["chessId"] = a.achievement["firstPoke"] };
		};

		routes["player/keepFirstPoke"] = call =>
		{
			Account a = call.account;
			string chessId = (string)a.achievement["firstPoke"];
			if (string.IsNullOrEmpty(chessId) || (bool)a.achievement["firstPokeFinished"]) throw new Refusal("400", "no first poke to keep");
			newPiece(a, chessId);
			a.achievement["firstPokeFinished"] = true;
			return playerOut(a);
		};
	}

	/// <summary>A new key and session for the account: {"clientId", "key", "token"}.</summary>
	JObject keys(Account a)
	{
		a.clientId = Guid.NewGuid().ToString("N");
		a.key = Guid.NewGuid().ToString("N");
		JObject result = session(a);
		result["clientId"] = a.clientId;
		result["key"] = a.key;
		return result;
	}

	JObject session(Account a)
	{
		a.token = Guid.NewGuid().ToString("N");
		a.loginDays.Add(now.Date);
		return new JObject { ["token"] = a.token };
	}

	/// <summary>The player's data as the client reads it.</summary>
	JObject playerOut(Account a)
	{
		JObject player = (JObject)a.player.DeepClone();
		player["_box"]["vChesspieces"] = player["_box"]["chesspieces"].DeepClone();
		return player;
	}

	/// <summary>Stamina now, as the client counts it: one point each staminaRecoverSeconds since the last play, up to the most.</summary>
	float stamina(Account a)
	{
		float last = (float)a.player["lastStamina"], most = (float)a.player["maxStamina"];
		if (last >= most) return last;
		double recovered = (now - (DateTime)a.player["lastPlayTime"]).TotalSeconds / (float)settings["staminaRecoverSeconds"];
		return (float)Math.Min(most, last + recovered);
	}

	/// <summary>The start of today's game day (at newDateHour, UTC), as ServerSettingData counts it.</summary>
	DateTime previousNewDate()
	{
		int hour = (int)settings["newDateHour"];
		DateTime next = new DateTime(now.Year, now.Month, now.Day, hour, 0, 0, DateTimeKind.Utc);
		if (now.Hour >= hour) next = next.AddDays(1);
		return next.AddDays(-1);
	}

	void spend(Account a, string what, int amount, string code)
	{
		if ((int)a.player[what] < amount) throw new Refusal(code, "not enough " + what);
		a.player[what] = (int)a.player[what] - amount;
	}

	/// <summary>Adds a reward (RewardData's JSON) to the player: coin, gem, exp, stamina and pieces.</summary>
	void give(Account a, JObject reward)
	{
		foreach (string what in new[] { "coin", "gem", "exp" })
			if (reward[what] != null) a.player[what] = (int)a.player[what] + (int)reward[what];
		if (reward["stamina"] != null) a.player["lastStamina"] = stamina(a) + (int)reward["stamina"];
		if (reward["stamina"] != null) a.player["lastPlayTime"] = now;
		if (reward["chesspieces"] != null)
			foreach (JToken chessId in reward["chesspieces"]) newPiece(a, (string)chessId);
	}

	/// <summary>Puts a new piece at the end of the box.</summary>
	JObject newPiece(Account a, string chessId)
	{
		JObject piece = new JObject { ["_id"] = "p" + a.displayId + "_" + (++a.lastId), ["chessId"] = chessId, ["favorite"] = false, ["createAt"] = now };
		((JArray)a.box["chesspieces"]).Add(piece);
		return piece;
	}

	/// <summary>The box's piece of that _id; refused with 400 when there is none.</summary>
	JObject piece(Account a, string id)
	{
		JObject found = a.box["chesspieces"].Children<JObject>().FirstOrDefault(p => (string)p["_id"] == id);
		if (found == null) throw new Refusal("400", "no piece " + id);
		return found;
	}

	JObject message(Account a, string template, Account from, string subject, string text)
	{
		return new JObject
		{
			["_id"] = "m" + a.displayId + "_" + (++a.lastId),
			["template"] = template,
			["createAt"] = now,
			["sendFrom"] = from == null ? null : info(from),
			["isRead"] = false,
			["subject"] = subject,
			["message"] = text,
		};
	}

	/// <summary>PlayerInfoData of an account, its support leader the leader of its selected team.</summary>
	JObject info(Account a)
	{
		JToken team = a.box["teams"][(int)a.box["selectedTeam"]];
		return new JObject
		{
			["displayId"] = a.displayId,
			["playerName"] = a.player["playerName"],
			["rank"] = a.player["rank"],
			["lastTokenTime"] = now,
			["supportLeader"] = new JArray((string)team["leader"]["chessId"]),
		};
	}
}
