// Stand-in for the game's server: news, messages, friends, poke and the store. News comes from
// Data/news.json; no poke event is kept, so a poke is refused (90002); the store is unpaid, so a
// receipt is never valid (120203); no companion cooldown is kept, so there is none to reset (60702).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	void addSocialRoutes()
	{
		routes["news/getNews"] = call =>
		{
			Account a = call.account;
			call.text("lang");
			JObject result = (JObject)news.DeepClone();
			result["expired"] = now.AddHours(1);
			result["newMessages"] = a.messages.Count(m => !(bool)m["isRead"]);
			result["loginDates"] = a.loginDays.Count;
			return result;
		};

		routes["message/getMessage"] = call => messageBox(call.account);

		routes["message/readMessage"] = call =>
		{
			Account a = call.account;
			messageOf(a, call)["isRead"] = true;
			return playerOut(a);
		};

		routes["message/deleteMessage"] = call =>
		{
			Account a = call.account;
			messageOf(a, call).Remove();
			return messageBox(a);
		};

		routes["friend/getFriendList"] = call =>
		{
			Account a = call.account;
			return new JObject { ["friends"] = companions(a), ["friendLimit"] = a.friendLimit, ["extendTimes"] = a.friendExtendTimes };
		};

		routes["friend/deleteFriend"] = call =>
		{
			Account a = call.account;
			int displayId = call.number("displayId");
			if (!a.friends.Contains(displayId)) throw new Refusal("60203", "not a friend");
			a.friends.Remove(displayId);
			accountOf(displayId).friends.Remove(a.displayId);
			return null;
		};

		routes["friend/sendFriendRequest"] = call =>
		{
			Account a = call.account;
			Account target = accountOf(call.number("displayId"));
			if (target == null) throw new Refusal("60302", "no such player");
			if (target == a) throw new Refusal("60303", "that is the player itself");
			if (a.friends.Contains(target.displayId)) throw new Refusal("60305", "already friends");
			if (target.friends.Count >= target.friendLimit) throw new Refusal("60304", "the player's friend list is full");
			target.messages.Add(message(target, "RequestFriend", a, "Friend request", "This player asks to be your friend."));
			return null;
		};

		routes["friend/confirmFriend"] = call =>
		{
			Account a = call.account;
			JObject request = messageOf(a, call);
			Account sender = request["sendFrom"].Type == JTokenType.Object ? accountOf((int)request["sendFrom"]["displayId"]) : null;
			if ((string)request["template"] != "RequestFriend" || sender == null) throw new Refusal("400", "not a friend request");
			if (a.friends.Contains(sender.displayId)) throw new Refusal("60406", "already friends");
			if (sender.friends.Count >= sender.friendLimit) throw new Refusal("60405", "the sender's friend list is full");
			if (a.friends.Count >= a.friendLimit) throw new Refusal("60407", "the friend list is full");
			a.friends.Add(sender.displayId);
			sender.friends.Add(a.displayId);
			request.Remove();
			sender.messages.Add(message(sender, "FriendResponse", a, "Friend request accepted", "This player is now your friend."));
			return null;
		};

		// Companions for a mission: the friends, and up to five other players.
		routes["friend/getCompanionCandidates"] = call =>
		{
			Account a = call.account;
			JArray strangers = new JArray(accounts.Where(x => x != a && !a.friends.Contains(x.displayId)).Take(5).Select(info));
			return new JObject { ["friends"] = companions(a), ["strangers"] = strangers };
		};

		routes["friend/extendSpace"] = call =>
		{
			Account a = call.account;
			if (a.friendExtendTimes >= (int)settings["maxFriendExtendTime"]) throw new Refusal("60602", "the friend list can't grow more");
			spend(a, "gem", (int)settings["gemCostExtendFriendSpace"], "60601");
			a.friendLimit += (int)rules["friendSpacePerExtend"];
			a.friendExtendTimes += 1;
			// "friemdLimit" is the key the client reads.
			return new JObject { ["friemdLimit"] = a.friendLimit, ["extendTimes"] = a.friendExtendTimes, ["gem"] = a.player["gem"] };
		};

		routes["friend/resetCompanionCooldown"] = call =>
		{
			Account a = call.account;
			throw new Refusal("60702", "no companion is cooling down");
		};

		routes["poke/poke"] = call =>
		{
			Account a = call.account;
			call.text("isIndiePoke");
			call.number("x");
			call.number("y");
			throw new Refusal("90002", "no poke event is on");
		};

		routes["poke/getPokeStatus"] = call =>
		{
			Account a = call.account;
			return new JObject { ["pokeName"] = call.text("pokeName"), ["points"] = new JArray(), ["finished"] = false };
		};

		routes["store/googleplay/validate"] = call =>
		{
			Account a = call.account;
			throw new Refusal("120203", "the store is unpaid: no receipt is valid");
		};
	}

	JObject messageBox(Account a)
	{
		return new JObject { ["messages"] = a.messages.DeepClone() };
	}

	JObject messageOf(Account a, Call call)
	{
		string id = call.text("messageId");
		JObject found = a.messages.Children<JObject>().FirstOrDefault(m => (string)m["_id"] == id);
		if (found == null) throw new Refusal("400", "no message " + id);
		return found;
	}

	/// <summary>The friends as CompanionData, each available.</summary>
	JArray companions(Account a)
	{
		return new JArray(a.friends.Select(id => new JObject
		{
			["player"] = info(accountOf(id)),
			["createAt"] = now,
			["favorite"] = false,
			["available"] = true,
			["isStranger"] = false,
		}));
	}
}
