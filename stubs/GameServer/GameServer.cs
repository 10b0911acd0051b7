// Stand-in for the game's server: an HTTP server on 127.0.0.1 that answers every path the client
// calls. A call is a POST of form fields to BASE/PATH (the account's session rides in the field
// "token"); the reply is the envelope the client's ConnectionData reads: {"errorCode":0,"result":...}
// on success, {"errorCode":N,"code":"...","errorMessage":"..."} on a refusal, where N is the client's
// ServerConnection.ErrorCode (1 Unknown for the server's refusals, whose code is the number the
// client's callers test; 5 NoAccount; 7 TokenExpired). Each account's state is kept in memory,
// starting from the JSON files in Data/ beside the program. This file: the listener, the envelope,
// the data files, the accounts and the AES the client decrypts with; the paths are in the other
// GameServer.*.cs files.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	const int Unknown = 1, NoAccount = 5, TokenExpired = 7;

	readonly string dataFolder;
	readonly Dictionary<string, Func<Call, object>> routes = new Dictionary<string, Func<Call, object>>();
	readonly List<Account> accounts = new List<Account>();
	readonly Dictionary<string, Battle> battles = new Dictionary<string, Battle>();
	readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
	readonly Random random = new Random();
	JObject settings, rules, playerTemplate, chessmen, enchantments, strings, smelt, missions, dungeons, news, bundles;
	HttpListener listener;
	Thread thread;

	/// <summary>The address the server answers on, e.g. "http://127.0.0.1:8080/", once started.</summary>
	public string BaseUrl { get; private set; }

	public GameServer() : this(Path.Combine(AppContext.BaseDirectory, "Data")) { }

	/// <summary>A server whose data files are in dataFolder.</summary>
	public GameServer(string dataFolder)
	{
		this.dataFolder = dataFolder;
		settings = load("settings.json");
		rules = load("rules.json");
		playerTemplate = load("player.json");
		chessmen = load("chessmen.json");
		enchantments = load("enchantments.json");
		strings = load("strings.json");
		smelt = load("smelt.json");
		missions = load("missions.json");
		dungeons = load("dungeons.json");
		news = load("news.json");
		bundles = load("bundles.json");
		loadFiles();
		addAccountRoutes();
		addMissionRoutes();
		addSocialRoutes();
		addDownloadRoutes();
	}

	public void Start(int port)
	{
		BaseUrl = "http://127.0.0.1:" + port + "/";
		listener = new HttpListener();
		listener.Prefixes.Add(BaseUrl);
		listener.Start();
		thread = new Thread(serve) { IsBackground = true, Name = "game server" };
		thread.Start();
	}

	public void Stop()
	{
		listener.Close();
		thread.Join();
	}

	void serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			try { answer(context); }
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				context.Response.Abort();
			}
		}
	}

	void answer(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath.TrimStart('/');
		HttpListenerResponse response = context.Response;
		byte[] body;
		if (path.StartsWith("files/"))
		{
			if (!files.TryGetValue(Uri.UnescapeDataString(path.Substring(6)), out body))
			{
				response.StatusCode = 404;
				body = new byte[0];
			}
			response.ContentType = "application/octet-stream";
		}
		else
		{
			JObject envelope = new JObject();
			try
			{
				Func<Call, object> route;
				if (!routes.TryGetValue(path, out route)) throw new Refusal("404", "no path " + path);
				Call call = new Call(this, readForm(context.Request));
				object result = route(call);
				envelope["errorCode"] = 0;
				envelope["result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result);
			}
			catch (Refusal r)
			{
				envelope["errorCode"] = r.errorCode;
				envelope["code"] = r.code;
				envelope["errorMessage"] = r.Message;
			}
			body = Encoding.UTF8.GetBytes(envelope.ToString(Formatting.None));
			response.ContentType = "application/json; charset=utf-8";
		}
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
		response.Close();
	}

	static NameValueCollection readForm(HttpListenerRequest request)
	{
		NameValueCollection form = HttpUtility.ParseQueryString(request.Url.Query);
		if (request.HasEntityBody)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
		}
		return form;
	}

	/// <summary>A refusal, sent as the envelope's errorCode, code and errorMessage.</summary>
	class Refusal : Exception
	{
		public readonly int errorCode;
		public readonly string code;
		public Refusal(string code, string message) : this(Unknown, code, message) { }
		public Refusal(int errorCode, string code, string message) : base(message)
		{
			this.errorCode = errorCode;
			this.code = code;
		}
	}

	/// <summary>One request's form fields; a value the path needs and that is not there is refused with code 400.</summary>
	class Call
	{
		readonly GameServer server;
		public readonly NameValueCollection form;

		public Call(GameServer server, NameValueCollection form)
		{
			this.server = server;
			this.form = form;
		}

		public string text(string name)
		{
			string value = form[name];
			if (value == null) throw new Refusal("400", "missing " + name);
			return value;
		}

		public int number(string name)
		{
			int value;
			if (!int.TryParse(text(name), out value)) throw new Refusal("400", name + " is not a number");
			return value;
		}

		public string[] list(string name)
		{
			return text(name).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>The account whose token came with the call.</summary>
		public Account account
		{
			get
			{
				string token = form["token"];
				Account found = server.accounts.FirstOrDefault(a => token != null && a.token == token);
				if (found == null) throw new Refusal(TokenExpired, "401", "no session for this token");
				return found;
			}
		}
	}

	/// <summary>An account: its keys, its player data (PlayerData's JSON) and its friends and messages.</summary>
	class Account
	{
		public string clientId, key, token, transferCode;
		public JObject player;
		public JArray messages = new JArray();
		public List<int> friends = new List<int>();
		public HashSet<DateTime> loginDays = new HashSet<DateTime>();
		public int friendLimit, friendExtendTimes, lastId;

		public int displayId { get { return (int)player["displayId"]; } }
		public JObject box { get { return (JObject)player["_box"]; } }
		public JObject achievement { get { return (JObject)player["_achievement"]; } }
	}

	/// <summary>A battle started by mission/playMission, until its result is verified.</summary>
	class Battle
	{
		public Account account;
		public string missionType, groupId;
		public JObject mission, dungeon;
		public int redrawCount;
		public bool verified;
	}

	JObject load(string name)
	{
		using (JsonTextReader reader = new JsonTextReader(new StreamReader(Path.Combine(dataFolder, name))) { DateTimeZoneHandling = DateTimeZoneHandling.Utc })
			return JObject.Load(reader);
	}

	/// <summary>
	/// The files of the bundle list, from Data/files: an asset bundle is served as it is, any other
	/// file GZip-compressed; the list gets their Base64 MD5 hashes as the client checks them.
	/// </summary>
	void loadFiles()
	{
		foreach (JProperty entry in ((JObject)bundles["dictionary"]).Properties())
		{
			JObject info = (JObject)entry.Value;
			byte[] raw = File.ReadAllBytes(Path.Combine(dataFolder, "files", (string)info["fileName"]));
			byte[] served = raw;
			if (!(bool)info["isAssetBundle"])
			{
				MemoryStream compressed = new MemoryStream();
				using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress)) gzip.Write(raw, 0, raw.Length);
				served = compressed.ToArray();
			}
			files[(string)info["fileName"]] = served;
			info["compressHash"] = hash(served);
			info["uncompressHash"] = hash(raw);
			info["uncompressSize"] = raw.Length;
		}
	}

	static string hash(byte[] bytes)
	{
		using (MD5 md5 = MD5.Create()) return Convert.ToBase64String(md5.ComputeHash(bytes));
	}

	/// <summary>Base64 AES as the client's DownloadPostman decrypts it (CryptoAES: key and IV the MD5 of its two strings).</summary>
	static string encrypt(JObject data)
	{
		using (Aes aes = Aes.Create())
		using (MD5 md5 = MD5.Create())
		{
			aes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes("YOUR_AES_KEY"));
			aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes("YOUR_AES_IV"));
			byte[] plain = Encoding.UTF8.GetBytes(data.ToString(Formatting.None));
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
		}
	}

	static DateTime now { get { return DateTime.UtcNow; } }

	JObject chessman(string chessId)
	{
		return (JObject)chessmen["dictionary"][chessId];
	}

	Account accountOf(int displayId)
	{
		return accounts.FirstOrDefault(a => a.displayId == displayId);
	}
}
