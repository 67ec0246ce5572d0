using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cell of the world: its key, its road exits, a traffic waypoint where each road enters, its assets and
/// the direction arrow of the GPS.
/// </summary>
public class IWCell : MonoBehaviour
{
	public int X;
	public int Y;
	public IWDirection Exits;
	public List<IWAsset> Assets = new List<IWAsset>();
	public TrafficWaypoint[] TrafficNorthEntries = new TrafficWaypoint[0];
	public TrafficWaypoint[] TrafficSouthEntries = new TrafficWaypoint[0];
	public TrafficWaypoint[] TrafficWestEntries = new TrafficWaypoint[0];
	public TrafficWaypoint[] TrafficEastEntries = new TrafficWaypoint[0];
	public UILabel Arrow;

	/// <summary>
	/// The traffic cars in the cell stand still while set.
	/// </summary>
	public bool NPCsSuspended;

	public string GetKey()
	{
		return X + "_" + Y;
	}

	public bool IsExit(IWDirection dir)
	{
		return (Exits & dir) != 0;
	}

	public bool IsNorthEntry(TrafficWaypoint w) { return Array.IndexOf(TrafficNorthEntries, w) >= 0; }
	public bool IsSouthEntry(TrafficWaypoint w) { return Array.IndexOf(TrafficSouthEntries, w) >= 0; }
	public bool IsWestEntry(TrafficWaypoint w) { return Array.IndexOf(TrafficWestEntries, w) >= 0; }
	public bool IsEastEntry(TrafficWaypoint w) { return Array.IndexOf(TrafficEastEntries, w) >= 0; }

	/// <summary>
	/// The entry waypoints of one side.
	/// </summary>
	public TrafficWaypoint[] GetEntries(IWDirection side)
	{
		switch (side)
		{
			case IWDirection.IWNorth: return TrafficNorthEntries;
			case IWDirection.IWSouth: return TrafficSouthEntries;
			case IWDirection.IWWest: return TrafficWestEntries;
			case IWDirection.IWEast: return TrafficEastEntries;
		}
		return new TrafficWaypoint[0];
	}

	/// <summary>
	/// Adds the roads coming in to entries and those going out to exits, side by side; returns entries.
	/// </summary>
	public BetterList<IWRoadData> GetAllTrafficEntries(BetterList<IWRoadData> entries, BetterList<IWRoadData> exits)
	{
		foreach (IWDirection side in IWManager.Sides)
		{
			foreach (TrafficWaypoint w in GetEntries(side))
			{
				IWRoadData rd = new IWRoadData();
				rd.direction = side;
				rd.waypoint = w;
				entries.Add(rd);
				exits.Add(rd);
			}
		}
		return entries;
	}

	public void HideDirectionArrow()
	{
		Arrow.gameObject.SetActive(false);
	}

	public void ShowDirectionArrow(IWDirection entry, IWDirection exit)
	{
		ShowArrow("from " + entry + " to " + exit);
	}

	protected void ShowArrow(string text)
	{
		Arrow.text = text;
		Arrow.gameObject.SetActive(true);
	}

	public void SuspendNPCs()
	{
		NPCsSuspended = true;
	}

	public void ResumeNPCs()
	{
		NPCsSuspended = false;
	}
}
