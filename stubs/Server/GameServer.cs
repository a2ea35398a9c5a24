// The game-server stand-in: HttpListener on http://127.0.0.1:PORT/ answering the endpoints the game calls, from data kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace StandInServer
{
	public class GameServer
	{
		/// A promo code's reward, sent back as the game's PromoRedeemVO fields.
		public class Promo
		{
			public int actionId;
			public string itemId;
			public float amt;
			public string message;
			public Promo(int actionId, float amt, string itemId = null) { this.actionId = actionId; this.amt = amt; this.itemId = itemId; }
		}

		public readonly int port;
		public Action<string> log = delegate { };

		/// Build id the version query answers (BetaUserCheckVersion offers it when it differs from its own).
		public int latestBuildId = 2;
		/// Force-update fields of the manifest summary (an url makes the menu's play button offer the update).
		public string forceUpdateMsg, forceUpdateUrl;

		/// Codes and their rewards; each uid may redeem a code once.
		public readonly Dictionary<string, Promo> promoCodes = new Dictionary<string, Promo>(StringComparer.OrdinalIgnoreCase)
		{
			{ "COINS500", new Promo(1, 500) },
			{ "FREEPERK", new Promo(2, 1, "extra_life_1") },
			{ "LEVEL2", new Promo(3, 1, "guzzleville_2") },
			{ "UNLOCKALL", new Promo(666, 1) },
			{ "DEVCONSOLE", new Promo(86815, 1) },
		};

		readonly object sync = new object();
		readonly HashSet<string> redeemed = new HashSet<string>();
		readonly List<JsonObject> tracked = new List<JsonObject>();
		readonly List<JsonObject> purchases = new List<JsonObject>();
		// The manifest: version, and file name -> bytes.
		string m_manifestVersion;
		SortedDictionary<string, byte[]> m_files = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
		HttpListener listener;

		public GameServer(int port) { this.port = port; }

		public string baseUrl { get { return "http://127.0.0.1:" + port; } }

		public string manifestVersion { get { lock (sync) return m_manifestVersion; } }

		/// Every analytics point received, oldest first, each with the batch's "uid".
		public List<JsonObject> trackedEvents() { lock (sync) return tracked.ToList(); }

		/// Every purchase notification: its "data" object with the "uid".
		public List<JsonObject> purchaseNotifications() { lock (sync) return purchases.ToList(); }

		/// A port nothing listens on now.
		public static int freePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		/// Reads every file under folder into memory as the current manifest (names relative, with '/').
		/// The version is the folder's name followed by the first 8 hex digits of the files' md5s, so
		/// changed content gives a new version.
		public void loadManifest(string folder)
		{
			SortedDictionary<string, byte[]> files = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
			foreach (string path in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
				files[Path.GetRelativePath(folder, path).Replace('\\', '/')] = File.ReadAllBytes(path);
			string all = string.Concat(files.Select(f => f.Key + md5(f.Value)));
			lock (sync)
			{
				m_files = files;
				m_manifestVersion = Path.GetFileName(Path.GetFullPath(folder).TrimEnd('/', '\\')) + "-" + md5(Encoding.UTF8.GetBytes(all)).Substring(0, 8);
			}
		}

		public void Start()
		{
			listener = new HttpListener();
			listener.Prefixes.Add(baseUrl + "/");
			listener.Start();
			new Thread(serve) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public void Stop()
		{
			HttpListener l = listener;
			listener = null;
			if (l != null) l.Close();
		}

		void serve()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => answer(ctx));
			}
		}

		void answer(HttpListenerContext ctx)
		{
			int status = 200;
			byte[] body;
			try
			{
				body = route(ctx.Request, ref status);
			}
			catch (Exception e)
			{
				status = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
			}
			log(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " -> " + status);
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		byte[] route(HttpListenerRequest req, ref int status)
		{
			string path = req.Url.AbsolutePath;
			if (path == "/api/track")
			{
				// Form: t = JSON array of points, uid, sid, ttc (points dropped on the device).
				Dictionary<string, string> form = readForm(req);
				JsonArray points = JsonNode.Parse(form["t"]).AsArray();
				lock (sync)
					foreach (JsonNode p in points)
					{
						JsonObject o = p.DeepClone().AsObject();
						o["uid"] = form.GetValueOrDefault("uid");
						tracked.Add(o);
					}
				return text("{\"ok\":true}");
			}
			if (path == "/api/notifyPurchase")
			{
				Dictionary<string, string> form = readForm(req);
				JsonObject o = form.ContainsKey("data") ? JsonNode.Parse(form["data"]).AsObject() : new JsonObject();
				o["uid"] = form.GetValueOrDefault("uid");
				lock (sync) purchases.Add(o);
				return text("{\"ok\":true}");
			}
			if (path == "/api/version")
				return text(latestBuildId.ToString());
			if (path == "/api/manifestSummary")
			{
				lock (sync)
				{
					if (m_manifestVersion == null) { status = 404; return text("no manifest"); }
					JsonObject summary = new JsonObject
					{
						["version"] = m_manifestVersion,
						["manifestUrl"] = baseUrl + "/manifest/" + m_manifestVersion + ".json",
						["disabled"] = false,
						["manifestCompat"] = true,
						["newAppVersionAvailable"] = false,
						["forceUpdateMsg"] = forceUpdateMsg,
						["forceUpdateUrl"] = forceUpdateUrl,
					};
					return text(summary.ToJsonString());
				}
			}
			if (path.StartsWith("/manifest/"))
			{
				lock (sync)
				{
					if (m_manifestVersion != null && path == "/manifest/" + m_manifestVersion + ".json")
					{
						JsonArray files = new JsonArray();
						foreach (KeyValuePair<string, byte[]> f in m_files)
							files.Add(new JsonArray(f.Key, md5(f.Value), f.Value.Length.ToString()));
						JsonObject manifest = new JsonObject
						{
							["version"] = m_manifestVersion,
							["manifestBaseUrl"] = baseUrl + "/manifest/files/",
							["files"] = files,
						};
						return text(manifest.ToJsonString());
					}
					if (path.StartsWith("/manifest/files/") && m_files.TryGetValue(Uri.UnescapeDataString(path.Substring("/manifest/files/".Length)), out byte[] bytes))
						return bytes;
				}
				status = 404;
				return text("not found");
			}
			if (path.StartsWith("/api/redeemPromo/code/"))
			{
				// /api/redeemPromo/code/C/uid/U (the uid is sent unescaped and may hold a '/')
				string[] parts = path.Substring("/api/redeemPromo/".Length).Split('/', 4);
				if (parts.Length != 4 || parts[2] != "uid") { status = 400; return text("bad request"); }
				string code = Uri.UnescapeDataString(parts[1].Replace('+', ' ')).Trim();
				lock (sync)
				{
					if (!promoCodes.TryGetValue(code, out Promo promo)) { status = 404; return text("unknown code"); }
					if (!redeemed.Add(code.ToUpperInvariant() + "/" + parts[3])) { status = 409; return text("code already used"); }
					JsonObject reply = new JsonObject { ["actionId"] = promo.actionId, ["amt"] = promo.amt };
					if (promo.itemId != null) reply["itemId"] = promo.itemId;
					if (promo.message != null) reply["message"] = promo.message;
					return text(reply.ToJsonString());
				}
			}
			status = 404;
			return text("not found");
		}

		static Dictionary<string, string> readForm(HttpListenerRequest req)
		{
			string body;
			using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
				form[HttpUtility.UrlDecode(k)] = HttpUtility.UrlDecode(v);
			}
			return form;
		}

		static byte[] text(string s) { return Encoding.UTF8.GetBytes(s); }

		static string md5(byte[] bytes) { return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant(); }
	}
}
