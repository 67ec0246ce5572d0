// Stand-in for the game's server: an HTTP server on 127.0.0.1 (a free port) that answers the game's
// requests as JSON from its own state: funds, owned items, tokens and the job per profile, kept in its
// file between starts, its price list, its cargo list and the jobs it offers at the cargo centres of the
// maps in Assets/Maps. A failed request answers { "error": code }.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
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

	/// <summary>Cargo: id, name, trailer type (0: light cargo, no trailer).</summary>
	private static readonly object[][] Cargo = { new object[] { 1, "Timber", 1 }, new object[] { 2, "Groceries", 2 }, new object[] { 3, "Parcels", 0 } };

	private class Profile
	{
		public int Funds = StartFunds;
		public HashSet<int> Items = new HashSet<int>();
		public string Token = "";
		public int Jobs;
		public int Bonus;
		public Offer Job;
	}

	private class Centre
	{
		public string Map, Cell, Company;
		public bool Light;
		public int Places;
	}

	private class Offer
	{
		public int Id;
		[JsonIgnore] public Centre Pickup;
		[JsonIgnore] public List<object[]> Destinations = new List<object[]>();
		public int Reward;
	}

	private readonly List<Centre> _centres = new List<Centre>();
	/// <summary>By map: its ferry's cell, and the map and spawn the ferry goes to.</summary>
	private readonly Dictionary<string, string[]> _ports = new Dictionary<string, string[]>();
	private readonly Dictionary<int, Offer> _offers = new Dictionary<int, Offer>();
	private int _nextJob = 100;

	private readonly HttpListener _listener = new HttpListener();
	/// <summary>The profiles the server knows: a new player's profile 1.</summary>
	private Dictionary<int, Profile> _profiles = new Dictionary<int, Profile> { { 1, new Profile() } };

	/// <summary>What the server keeps between starts: the profiles and the next job id.</summary>
	private class Saved
	{
		public Dictionary<int, Profile> Profiles;
		public int NextJob;
	}

	private static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };
	private readonly string _file;

	public string Url { get; }

	/// <summary>Listens on the port, or on a free one; reads what it kept in the file, if there is one.</summary>
	public GameServer(string file, int port = 0)
	{
		_file = file;
		if (File.Exists(file))
		{
			var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file), Fields);
			(_profiles, _nextJob) = (saved.Profiles, saved.NextJob);
		}
		var probe = new TcpListener(IPAddress.Loopback, port);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		foreach (string map in Directory.GetFiles("Assets/Maps", "*.json").OrderBy(f => f))
			ReadMap(Path.GetFileName(map), JsonDocument.Parse(File.ReadAllText(map)).RootElement);
		_listener.Prefixes.Add(Url + "/");
		_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose() => _listener.Close();

	private void ReadMap(string map, JsonElement root)
	{
		foreach (JsonElement cell in root.GetProperty("cells").EnumerateArray())
			foreach (JsonElement asset in cell.GetProperty("assets").EnumerateArray())
			{
				JsonElement custom = asset.GetProperty("custom").EnumerateObject().First().Value;
				string key = cell.GetProperty("key").GetString();
				if (asset.GetProperty("type").GetString() == "CargoCenter")
					_centres.Add(new Centre { Map = map, Cell = key, Company = custom[1].GetString(), Light = custom[2].GetInt32() == 1, Places = custom[3].GetInt32() });
				else if (asset.GetProperty("type").GetString() == "ChangeMap")
					_ports[map] = new[] { key, custom[0].GetString(), custom[1].GetString() };
			}
	}

	private void Serve()
	{
		while (true)
		{
			HttpListenerContext ctx;
			try { ctx = _listener.GetContext(); }
			catch (Exception) { return; }
			Dictionary<string, object> reply;
			using (var body = JsonDocument.Parse(new StreamReader(ctx.Request.InputStream).ReadToEnd()))
				lock (_listener)
				{
					reply = Answer(ctx.Request.Url.AbsolutePath, body.RootElement);
					if (!reply.ContainsKey("error"))
						File.WriteAllText(_file, JsonSerializer.Serialize(new Saved { Profiles = _profiles, NextJob = _nextJob }, Fields));
				}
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
			case "/jobs/": return Jobs(data);
			case "/jobdest/": return JobDestinations(data);
			case "/takejob/": return TakeJob(p, data);
			case "/finishjob/": return FinishJob(p, data);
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

	/// <summary>An empty token starts a new session; any other must be the last one given.</summary>
	private static bool Session(Profile p, JsonElement data) => Str(data, "token") == "" || Str(data, "token") == p.Token;

	/// <summary>A payment (toll, help); answers a new token.</summary>
	private Dictionary<string, object> Pay(Profile p, JsonElement data)
	{
		if (!Session(p, data)) return Error("errToken");
		if (p.Funds < Int(data, "amount")) return Error("errNoFunds");
		p.Funds -= Int(data, "amount");
		return Ok("funds", p.Funds, "token", NewToken(p));
	}

	/// <summary>A watched ad; answers a new token. One not consumed by a service pays the last job's bonus.</summary>
	private Dictionary<string, object> Ad(Profile p, JsonElement data)
	{
		if (!Session(p, data)) return Error("errToken");
		if (!data.GetProperty("consume").GetBoolean())
		{
			p.Funds += p.Bonus;
			p.Bonus = 0;
		}
		return Ok("funds", p.Funds, "token", NewToken(p));
	}

	/// <summary>Jobs at the cargo centre of the pickup (cell and map): one for each parking place, light
	/// cargo at a light centre, trailers elsewhere. A job is [id, name, trailer type, cargo id].</summary>
	private Dictionary<string, object> Jobs(JsonElement data)
	{
		Centre c = _centres.Find(x => x.Cell + x.Map == Str(data, "pu"));
		if (c == null) return Error("errNoItem");
		var cargo = Array.FindAll(Cargo, x => ((int)x[2] == 0) == c.Light);
		var jobs = new List<object>();
		for (int i = 0; i < c.Places; i++)
		{
			var offer = new Offer { Id = _nextJob++, Pickup = c };
			_offers[offer.Id] = offer;
			object[] k = cargo[i % cargo.Length];
			jobs.Add(new object[] { offer.Id, k[1] + " from " + c.Company, k[2], k[0] });
		}
		return Ok("jobs", jobs);
	}

	/// <summary>The job's destinations: the other cargo centres of its map, and for trailers those across
	/// the ferry. A destination is [index, cell, company, reward, international 0/1].</summary>
	private Dictionary<string, object> JobDestinations(JsonElement data)
	{
		if (!_offers.TryGetValue(Int(data, "jobid"), out Offer offer)) return Error("errNoItem");
		offer.Destinations.Clear();
		string[] port;
		_ports.TryGetValue(offer.Pickup.Map, out port);
		foreach (Centre c in _centres)
		{
			bool abroad = port != null && c.Map == port[1] && !offer.Pickup.Light;
			if (c != offer.Pickup && (c.Map == offer.Pickup.Map || abroad))
				offer.Destinations.Add(new object[] { offer.Destinations.Count, c.Cell, c.Company, abroad ? 2500 : 400 + 300 * Cells(c.Cell, offer.Pickup.Cell), abroad ? 1 : 0 });
		}
		return Ok("destinations", offer.Destinations);
	}

	private static int Cells(string a, string b)
	{
		string[] p = a.Split('_'), q = b.Split('_');
		return Math.Abs(int.Parse(p[0]) - int.Parse(q[0])) + Math.Abs(int.Parse(p[1]) - int.Parse(q[1]));
	}

	/// <summary>Gives the profile the job: its destination cell, or for one across the ferry the route
	/// [pickup port, delivery map, delivery port, delivery cell].</summary>
	private Dictionary<string, object> TakeJob(Profile p, JsonElement data)
	{
		if (!_offers.TryGetValue(Int(data, "jobid"), out Offer offer) || Int(data, "destid") >= offer.Destinations.Count) return Error("errNoItem");
		object[] d = offer.Destinations[Int(data, "destid")];
		offer.Reward = (int)d[3];
		p.Job = offer;
		string[] port = _ports.GetValueOrDefault(offer.Pickup.Map);
		object destination = (int)d[4] == 1 ? new object[] { port[0], port[1], port[2], d[1] } : d[1];
		return Ok("jobid", offer.Id, "destination", destination);
	}

	/// <summary>Pays the job's reward, keeps a fifth of it as the bonus an ad pays, and counts the
	/// challenge of ten jobs.</summary>
	private Dictionary<string, object> FinishJob(Profile p, JsonElement data)
	{
		if (p.Job == null || p.Job.Id != Int(data, "jobid")) return Error("errNoItem");
		p.Funds += p.Job.Reward;
		p.Bonus = p.Job.Reward / 5;
		p.Jobs++;
		var challenge = Ok("objective", "Deliver 10 jobs", "total", p.Jobs, "change", 1);
		var reply = Ok("reward", p.Job.Reward, "bonus", p.Bonus, "challenge", challenge, "funds", p.Funds);
		p.Job = null;
		return reply;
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
