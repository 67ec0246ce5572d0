using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The world: loads a map of cells "x_y" (x to the east, y to the north) and builds them, keeps the player's
/// cell and waypoint, finds routes over the road exits and follows the active one.
/// </summary>
public class IWManager : MonoBehaviour
{
	public class IWRouteData
	{
		public string key;
		public List<IWRouteStep> path = new List<IWRouteStep>();
		public int pathidx;
		public IWDestination destination;
	}

	public static readonly IWDirection[] Sides = { IWDirection.IWNorth, IWDirection.IWSouth, IWDirection.IWWest, IWDirection.IWEast };

	/// <summary>
	/// Metres a cell measures on each side.
	/// </summary>
	public float CellSize = 100f;
	public string SavePath = "Assets/Maps/Europe.json";

	private static IWManager _instance;
	private Dictionary<string, IWCellData> _cells = new Dictionary<string, IWCellData>();
	private string _mapName;
	private int _originX;
	private int _originY;
	private Transform _spawnPoint;
	private IWPlayer _player;
	private IWRouteData _route;

	public event SSTools.CallbackArg OnPathUpdated;
	public event SSTools.CallbackArg OnTargetReached;
	public event SSTools.CallbackArg OnCellChanged;
	public event SSTools.CallbackArg OnNextTarget;

	public static IWManager Instance { get { return _instance; } }
	public int AssetQuality { get; set; }
	public string MapName { get { return _mapName; } }
	public string SpawnCell { get; set; }
	public Transform SpawnPoint { get { return _spawnPoint; } }
	public Dictionary<string, IWCellData> Cells { get { return _cells; } }

	void Awake()
	{
		_instance = this;
		_spawnPoint = new GameObject("SpawnPoint").transform;
	}

	void Update()
	{
		UpdatePlayer();
	}

	public bool IsReady()
	{
		return _mapName != null;
	}

	#region Map
	/// <summary>
	/// Builds the map's cells: ground on layer 12, a waypoint where each road comes in, an arrow and the assets.
	/// </summary>
	public void LoadWorld(string path)
	{
		IDictionary map = SSTools.FromJson(File.ReadAllText(path)) as IDictionary;
		_mapName = Path.GetFileName(path);
		foreach (IDictionary c in map["cells"] as IList)
		{
			IWCellData data = new IWCellData();
			if (c.Contains("sublevel"))
			{
				data.sublevel = new IWSubLevel();
				data.sublevel.Name = c["sublevel"] as string;
			}
			data.cell = BuildCell(c, data);
			_cells[data.cell.GetKey()] = data;
		}

		foreach (IWCellData d in _cells.Values)
		{
			foreach (IWDirection from in Sides)
			{
				List<TrafficWaypoint> next = new List<TrafficWaypoint>();
				foreach (IWDirection to in Sides)
				{
					IWCellData n = Neighbour(d.cell, to);
					if (to != from && n != null)
						next.AddRange(n.cell.GetEntries(Opposite(to)));
				}
				foreach (TrafficWaypoint w in d.cell.GetEntries(from))
					w.Destinations = next.ToArray();
			}
		}
	}

	private IWCell BuildCell(IDictionary c, IWCellData data)
	{
		string[] xy = (c["key"] as string).Split('_');
		string kind = SSTools.GetDictString("kind", c);
		GameObject go = new GameObject("Cell " + c["key"]);
		IWCell cell = kind == "cargo" ? go.AddComponent<IWCargoCell>() : kind == "fuel" ? go.AddComponent<IWFuelStationCell>() : go.AddComponent<IWCell>();
		cell.X = int.Parse(xy[0]);
		cell.Y = int.Parse(xy[1]);
		go.transform.position = new Vector3((cell.X - _originX) * CellSize, 0f, (cell.Y - _originY) * CellSize);
		go.layer = 12;
		BoxCollider ground = go.AddComponent<BoxCollider>();
		ground.center = new Vector3(0f, -0.5f, 0f);
		ground.size = new Vector3(CellSize, 1f, CellSize);

		foreach (string e in c["exits"] as IList)
		{
			IWDirection side = (IWDirection)Enum.Parse(typeof(IWDirection), e);
			cell.Exits |= side;
			TrafficWaypoint w = Child(cell, "Entry " + e, Offset(side) * (CellSize / 2f - 10f)).AddComponent<TrafficWaypoint>();
			w.transform.rotation = Quaternion.LookRotation(-Offset(side));
			TrafficWaypoint[] entries = new[] { w };
			if (side == IWDirection.IWNorth) cell.TrafficNorthEntries = entries;
			else if (side == IWDirection.IWSouth) cell.TrafficSouthEntries = entries;
			else if (side == IWDirection.IWWest) cell.TrafficWestEntries = entries;
			else cell.TrafficEastEntries = entries;
		}

		cell.Arrow = Child(cell, "Arrow", Vector3.zero).AddComponent<UILabel>();
		cell.Arrow.gameObject.SetActive(false);

		foreach (IDictionary a in c["assets"] as IList)
		{
			IWAssetData ad = new IWAssetData();
			ad.type = a["type"] as string;
			ad.x = SSTools.ToFloat(a["x"]);
			ad.z = SSTools.ToFloat(a["z"]);
			ad.custom = a["custom"];
			data.assets.Add(ad);
			BuildAsset(cell, ad);
		}
		return cell;
	}

	/// <summary>
	/// An asset with its trigger zone; the custom data gives a cargo centre its light flag and places, a map
	/// change its map and spawn, a toll gate its price in ad values and whether it is a ferry.
	/// </summary>
	private void BuildAsset(IWCell cell, IWAssetData ad)
	{
		GameObject go = Child(cell, ad.type, new Vector3(ad.x, 0f, ad.z));
		BoxCollider zone = go.AddComponent<BoxCollider>();
		zone.isTrigger = true;
		zone.size = new Vector3(30f, 6f, 30f);
		IList custom = (ad.custom as IDictionary)[ad.type] as IList;
		switch (ad.type)
		{
			case "CargoCenter":
				IWCargoCenter cc = go.AddComponent<IWCargoCenter>();
				cc.Light = Convert.ToInt32(custom[2]) == 1;
				cc.Places = Convert.ToInt32(custom[3]);
				cell.Assets.Add(cc);
				break;
			case "FuelStation":
				cell.Assets.Add(go.AddComponent<IWFuelStation>());
				break;
			case "ChangeMap":
				IWChangeMap m = go.AddComponent<IWChangeMap>();
				m.MapName = custom[0] as string;
				m.Spawn = custom[1] as string;
				cell.Assets.Add(m);
				break;
			case "TollGate":
				IWTollGate g = go.AddComponent<IWTollGate>();
				g.PriceInAdValue = Convert.ToInt32(custom[0]);
				g.Ferry = Convert.ToInt32(custom[1]) == 1;
				g.Barrier = Child(cell, "Barrier", go.transform.localPosition);
				break;
		}
	}

	private static GameObject Child(IWCell cell, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(cell.transform, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	public void ClearWorld()
	{
		foreach (IWCellData d in _cells.Values)
			Destroy(d.cell.gameObject);
		_cells.Clear();
		_route = null;
	}

	/// <summary>
	/// Puts the spawn point at the entry waypoint of the given side, facing into the cell, or in the cell's
	/// middle when the side has none; the cell becomes the world's origin.
	/// </summary>
	public void InitializeSpawn(string cell, IWDirection entry)
	{
		IWCellData d;
		if (!_cells.TryGetValue(cell, out d))
			return;
		SpawnCell = cell;
		SetWorldOrigin(d.cell.X, d.cell.Y);
		TrafficWaypoint[] entries = d.cell.GetEntries(entry);
		_spawnPoint.position = entries.Length > 0 ? entries[0].transform.position : d.cell.transform.position;
		_spawnPoint.rotation = entries.Length > 0 ? entries[0].transform.rotation : Quaternion.identity;
	}

	/// <summary>
	/// Moves the cells so that cell x_y lies at the world's origin; returns the shift.
	/// </summary>
	public Vector3 SetWorldOrigin(int x, int y)
	{
		Vector3 shift = new Vector3((_originX - x) * CellSize, 0f, (_originY - y) * CellSize);
		_originX = x;
		_originY = y;
		foreach (IWCellData d in _cells.Values)
		{
			d.cell.transform.position += shift;
			foreach (IWCargoCenter cc in d.cell.GetComponentsInChildren<IWCargoCenter>())
				cc.MoveCargo(shift);
		}
		return shift;
	}

	/// <summary>
	/// The cell at a world position, or null.
	/// </summary>
	public IWCellData CellAt(Vector3 position)
	{
		IWCellData d;
		_cells.TryGetValue((Mathf.RoundToInt(position.x / CellSize) + _originX) + "_" + (Mathf.RoundToInt(position.z / CellSize) + _originY), out d);
		return d;
	}

	private IWCellData Neighbour(IWCell cell, IWDirection side)
	{
		IWCellData n;
		Vector3 o = Offset(side);
		if (!cell.IsExit(side) || !_cells.TryGetValue((cell.X + (int)o.x) + "_" + (cell.Y + (int)o.z), out n) || !n.cell.IsExit(Opposite(side)))
			return null;
		return n;
	}

	private static Vector3 Offset(IWDirection side)
	{
		switch (side)
		{
			case IWDirection.IWNorth: return Vector3.forward;
			case IWDirection.IWSouth: return -Vector3.forward;
			case IWDirection.IWEast: return Vector3.right;
			default: return -Vector3.right;
		}
	}

	private static IWDirection Opposite(IWDirection side)
	{
		switch (side)
		{
			case IWDirection.IWNorth: return IWDirection.IWSouth;
			case IWDirection.IWSouth: return IWDirection.IWNorth;
			case IWDirection.IWEast: return IWDirection.IWWest;
			default: return IWDirection.IWEast;
		}
	}

	/// <summary>
	/// The side of cell a that faces its neighbour b.
	/// </summary>
	private IWDirection SideTowards(IWCell a, IWCell b)
	{
		foreach (IWDirection side in Sides)
		{
			Vector3 o = Offset(side);
			if (a.X + (int)o.x == b.X && a.Y + (int)o.z == b.Y)
				return side;
		}
		return IWDirection.IWNone;
	}
	#endregion

	#region Player
	public void InitializePlayer(IWPlayer player)
	{
		_player = player;
		player.Reset();
		UpdatePlayer();
	}

	/// <summary>
	/// On entering a cell: the player's waypoint is the entry of the side it came in by (the nearest entry
	/// when it did not come from a neighbour), OnCellChanged is raised and the route followed.
	/// </summary>
	private void UpdatePlayer()
	{
		if (_player == null)
			return;
		IWCellData d = CellAt(_player.transform.position);
		if (d == null || d.cell == _player.Cell)
			return;

		TrafficWaypoint[] came = _player.Cell != null ? d.cell.GetEntries(SideTowards(d.cell, _player.Cell)) : new TrafficWaypoint[0];
		TrafficWaypoint w = came.Length > 0 ? came[0] : null;
		if (w == null)
		{
			foreach (IWDirection side in Sides)
				foreach (TrafficWaypoint e in d.cell.GetEntries(side))
					if (w == null || Vector3.Distance(e.transform.position, _player.transform.position) < Vector3.Distance(w.transform.position, _player.transform.position))
						w = e;
		}
		_player.Cell = d.cell;
		_player.Waypoint = w;
		VehicleInputManager vim = _player.GetComponent<VehicleInputManager>();
		if (vim != null)
			vim.Waypoint = w;
		if (OnCellChanged != null)
			OnCellChanged(new object[] { d.cell, w });
		FollowRoute(d.cell);
	}
	#endregion

	#region Routes
	/// <summary>
	/// Routes to the nearest cells (at most count) with an asset of the type that the filter keeps.
	/// </summary>
	public IWRouteData[] FindDestinationRoute(IWCell cell, TrafficWaypoint waypoint, IWDestinationType type, int count, Func<object, bool> filter = null)
	{
		List<IWRouteData> routes = new List<IWRouteData>();
		Dictionary<IWCell, IWCell> parent;
		foreach (IWCell c in Search(cell, out parent))
		{
			if (routes.Count < count && _cells[c.GetKey()].assets.Exists(a => a.type == AssetType(type) && (filter == null || filter(a))))
				routes.Add(MakeRoute(c, parent, SideOf(cell, waypoint), type));
		}
		return routes.ToArray();
	}

	/// <summary>
	/// The route from a cell to cell x_y, entering it by one of the entries; it becomes the active route.
	/// null when there is none.
	/// </summary>
	public IWRouteData FindRouteToTarget(int x, int y, IWDirection entries, IWDestinationType type, IWCell from)
	{
		Dictionary<IWCell, IWCell> parent;
		IWCell target = Search(from, out parent).Find(c => c.X == x && c.Y == y);
		if (target == null)
			return null;
		IWRouteData rd = MakeRoute(target, parent, SideOf(from, _player != null ? _player.Waypoint : null), type);
		if (rd.path.Count > 1 && (rd.path[rd.path.Count - 1].entry & entries) == 0)
			return null;
		SetRoute(rd);
		return rd;
	}

	/// <summary>
	/// The cells reachable over the road exits, nearest first, with the cell each is reached from.
	/// </summary>
	private List<IWCell> Search(IWCell from, out Dictionary<IWCell, IWCell> parent)
	{
		parent = new Dictionary<IWCell, IWCell>();
		parent[from] = null;
		List<IWCell> order = new List<IWCell>();
		order.Add(from);
		for (int i = 0; i < order.Count; i++)
		{
			foreach (IWDirection side in Sides)
			{
				IWCellData n = Neighbour(order[i], side);
				if (n != null && !parent.ContainsKey(n.cell))
				{
					parent[n.cell] = order[i];
					order.Add(n.cell);
				}
			}
		}
		return order;
	}

	private IWRouteData MakeRoute(IWCell target, Dictionary<IWCell, IWCell> parent, IWDirection startEntry, IWDestinationType type)
	{
		List<IWCell> cells = new List<IWCell>();
		for (IWCell c = target; c != null; c = parent[c])
			cells.Insert(0, c);
		IWRouteData rd = new IWRouteData();
		rd.key = target.GetKey();
		for (int i = 0; i < cells.Count; i++)
		{
			IWRouteStep s = new IWRouteStep();
			s.key = cells[i].GetKey();
			s.entry = i == 0 ? startEntry : SideTowards(cells[i], cells[i - 1]);
			s.exit = i + 1 < cells.Count ? SideTowards(cells[i], cells[i + 1]) : IWDirection.IWNone;
			rd.path.Add(s);
		}
		rd.destination = new IWDestination();
		foreach (IWAsset a in target.Assets)
		{
			if ((type == IWDestinationType.IWDestination3 && a is IWCargoCenter) || (type == IWDestinationType.IWDestination4 && a is IWFuelStation))
				rd.destination.Asset = a;
		}
		return rd;
	}

	private static string AssetType(IWDestinationType type)
	{
		return type == IWDestinationType.IWDestination3 ? "CargoCenter" : "FuelStation";
	}

	private static IWDirection SideOf(IWCell cell, TrafficWaypoint w)
	{
		foreach (IWDirection side in Sides)
		{
			if (Array.IndexOf(cell.GetEntries(side), w) >= 0)
				return side;
		}
		return IWDirection.IWNone;
	}

	public void SetRoute(IWRouteData rd)
	{
		_route = rd;
		rd.pathidx = 0;
	}

	public void ClearRoute()
	{
		_route = null;
	}

	public void HideDirectionArrows()
	{
		foreach (IWCellData d in _cells.Values)
			d.cell.HideDirectionArrow();
	}

	/// <summary>
	/// On entering the route's next cell: OnPathUpdated, the cell's arrow, OnNextTarget when the target is the
	/// next cell, OnTargetReached on the target.
	/// </summary>
	private void FollowRoute(IWCell cell)
	{
		IWRouteData rd = _route;
		if (rd == null || rd.pathidx + 1 >= rd.path.Count || rd.path[rd.pathidx + 1].key != cell.GetKey())
			return;
		int old = rd.pathidx++;
		_cells[rd.path[old].key].cell.HideDirectionArrow();
		if (OnPathUpdated != null)
			OnPathUpdated(rd);
		if (rd.pathidx == rd.path.Count - 1)
		{
			_route = null;
			if (OnTargetReached != null)
				OnTargetReached(new object[] { rd.destination, rd, old, rd.pathidx });
			return;
		}
		cell.ShowDirectionArrow(rd.path[rd.pathidx].entry, rd.path[rd.pathidx].exit);
		if (rd.pathidx == rd.path.Count - 2 && OnNextTarget != null)
			OnNextTarget(new object[] { rd.destination, rd });
	}
	#endregion
}
