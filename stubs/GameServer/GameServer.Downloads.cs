// Stand-in for the game's server: what the client downloads. Each is sent only when the version the
// client has differs from the data file's: the chessman dictionary (ChessmanVersionData, else a null
// result), the strings, the enchantments and the smelt guide (Base64 AES of their JSON, as
// DownloadPostman decrypts it, else ""), and the asset bundle list (its JSON as text, else ""),
// whose files are served at BASE/files/NAME.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	void addDownloadRoutes()
	{
		routes["chess/getDictionary"] = call => call.number("version") == (int)chessmen["version"] ? null : chessmen;

		routes["download/string"] = call =>
		{
			call.text("lang");
			return call.number("version") == (int)strings["version"] ? "" : encrypt(strings);
		};

		routes["download/enchantmentInfo"] = call => call.number("version") == (int)enchantments["version"] ? "" : encrypt(enchantments);

		routes["smelt/getGuide"] = call => call.number("clientGuideVersion") == (int)smelt["version"] ? "" : encrypt(smelt);

		routes["download/assetBundleInfo"] = call =>
		{
			call.text("platform");
			if (call.number("version") == (int)bundles["version"]) return "";
			JObject list = (JObject)bundles.DeepClone();
			foreach (JProperty entry in ((JObject)list["dictionary"]).Properties())
				entry.Value["compressUrl"] = BaseUrl + "files/" + Uri.EscapeDataString((string)entry.Value["fileName"]);
			return list.ToString(Formatting.None);
		};
	}
}
