// Stand-in for the game's server: an HTTP server on 127.0.0.1 (a free port) that answers the game's
// requests as JSON from its own in-memory state: funds, owned items and tokens per profile, and its
// price list. A failed request answers { "error": code }.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class GameServer : IDisposable
{
	/// <summary>Funds of a new profile; the game's new player starts with the same.</summary>
	public const int StartFunds = 5000;

	/// <summary>Prices of the items on sale, by item id.</summary>
	private static readonly Dictionary<int, int> Prices = new Dictionary<int, int> { { 1, 2500 }, { 2, 9000 } };

	/// <summary>Price of a litre of fuel; the game shows the same.</summary>
	public const int FuelPrice = 2;

	/// <summary>Items that an in-app purchase unlocks, by product id.</summary>
	private static readonly Dictionary<string, int> Purchases = new Dictionary<string, int> { { "chassis.heavy", 3 } };

	private class Profile
	{
		public int Funds = StartFunds;
		public HashSet<int> Items = new HashSet<int>();
		public string Token = "";
	}

	private readonly HttpListener _listener = new HttpListener();
	/// <summary>The profiles the server knows: a new player's profile 1.</summary>
	private readonly Dictionary<int, Profile> _profiles = new Dictionary<int, Profile> { { 1, new Profile() } };

	public string Url { get; }

	/// <summary>Listens on the port, or on a free one.</summary>
	public GameServer(int port = 0)
	{
		var probe = new TcpListener(IPAddress.Loopback, port);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		_listener.Prefixes.Add(Url + "/");
		_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose() => _listener.Close();

	private void Serve()
	{
		while (true)
		{
			HttpListenerContext ctx;
			try { ctx = _listener.GetContext(); }
			catch (Exception) { return; }
			Dictionary<string, object> reply;
			using (var body = JsonDocument.Parse(new StreamReader(ctx.Request.InputStream).ReadToEnd()))
				lock (_profiles) reply = Answer(ctx.Request.Url.AbsolutePath, body.RootElement);
			byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
			ctx.Response.ContentType = "application/json";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	private Dictionary<string, object> Answer(string route, JsonElement data)
	{
		if (!_profiles.TryGetValue(Int(data, "id"), out Profile p))
			return Error("errNoProfile");
		switch (route)
		{
			case "/buyitem/": return BuyItem(p, data);
			case "/buyfuel/": return BuyFuel(p, data);
			case "/pay/": return Pay(p, data);
			case "/ad/": return Ad(p, data);
			default: return Error("errNoRequest");
		}
	}

	/// <summary>An item from the price list for funds, or the item of a paid in-app purchase.</summary>
	private Dictionary<string, object> BuyItem(Profile p, JsonElement data)
	{
		int item;
		if (data.TryGetProperty("iap", out JsonElement iap))
		{
			if (!Purchases.TryGetValue(iap.GetString(), out item)) return Error("errNoItem");
		}
		else
		{
			item = Int(data, "itemid");
			if (!Prices.TryGetValue(item, out int price)) return Error("errNoItem");
			if (p.Funds < price) return Error("errNoFunds");
			p.Funds -= price;
		}
		p.Items.Add(item);
		return Ok("funds", p.Funds, "itemid", item);
	}

	/// <summary>Fuel for funds, or free after an ad; the amount comes back in thousandths of a litre.</summary>
	private Dictionary<string, object> BuyFuel(Profile p, JsonElement data)
	{
		int amount = Int(data, "amount");
		if (data.GetProperty("funds").GetBoolean())
		{
			if (p.Funds < amount * FuelPrice) return Error("errNoFunds");
			p.Funds -= amount * FuelPrice;
		}
		return Ok("funds", p.Funds, "amount", amount * 1000);
	}

	/// <summary>A payment (toll, help); answers a new token.</summary>
	private Dictionary<string, object> Pay(Profile p, JsonElement data)
	{
		if (Str(data, "token") != p.Token) return Error("errToken");
		if (p.Funds < Int(data, "amount")) return Error("errNoFunds");
		p.Funds -= Int(data, "amount");
		return Ok("funds", p.Funds, "token", NewToken(p));
	}

	/// <summary>A watched ad; answers a new token.</summary>
	private Dictionary<string, object> Ad(Profile p, JsonElement data)
	{
		if (Str(data, "token") != p.Token) return Error("errToken");
		return Ok("funds", p.Funds, "token", NewToken(p));
	}

	private static string NewToken(Profile p) => p.Token = Guid.NewGuid().ToString("N");

	private static string Str(JsonElement data, string key) => data.TryGetProperty(key, out JsonElement v) ? v.GetString() : null;

	private static int Int(JsonElement data, string key) => data.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;

	private static Dictionary<string, object> Error(string code) => new Dictionary<string, object> { { "error", code } };

	private static Dictionary<string, object> Ok(params object[] pairs)
	{
		var d = new Dictionary<string, object>();
		for (int i = 0; i < pairs.Length; i += 2) d[(string)pairs[i]] = pairs[i + 1];
		return d;
	}
}
