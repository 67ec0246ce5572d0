/*
 * Lets the vehicle tow a single trailer. AttachCargo turns and moves the truck so its tow point
 * meets the trailer's anchor, locks the trailer's joint to the truck body and rebalances the
 * suspension for the tow mass. DetachCargo reverses those steps. The held trailer is the shared
 * state that bounds, map shifts, position resets and save/load all read. SerializeState writes the
 * trailer's pose and job under "trailer" and a liftable axle position under "axpos", and
 * DeserializeState reads them back, respawning and attaching the trailer before the base restores
 * its own state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CTSVehicle : VehicleInputManager {

	public Transform	TrailerTowPoint;

	private Trailer		_trailer;
	/// <summary>
	/// Taken from the saved "axpos"; Initialize lowers a liftable axle only when this is negative,
	/// and it stays 0 when no save supplied it.
	/// </summary>
	private int			_initialAxlePos;

	public Trailer Trailer {
		get { return _trailer; }
	}
	
	protected override void Start ()
	{
		base.Start();
	}

	#region Cargo Methods
	/// <summary>
	/// Does nothing while a trailer is already held, so a second attach never replaces the first;
	/// cb is expected to be a Trailer.
	/// </summary>
	public override void AttachCargo(CargoBase cb)
	{
		if(_trailer)
			return;

		_trailer = cb as Trailer;

		// Rotate first
		Vector3 rot = _transf.rotation.eulerAngles;
		// Only the yaw is copied, so the truck keeps its own pitch and roll while taking the
		// trailer's heading.
		rot.y = _trailer.Transf.eulerAngles.y;
		_transf.rotation = Quaternion.Euler(rot);

		// Now move the truck to align the anchor points so the bed is
		// perfectly aligned with the trailer
		Vector3 diff = _trailer.Anchor.position - GetTowPoint().position;
		// The rotation has to come first because the tow point's world position depends on it;
		// e.g. anchor (10,1,5) and tow point (8,1,5) give diff (2,0,0), so the truck slides 2
		// units along x.
		_transf.Translate(diff, Space.World);

		// Locking all three linear axes turns the joint into a hitch; its angular settings are
		// left as they are.
		_trailer.Joint.xMotion = ConfigurableJointMotion.Locked;
		_trailer.Joint.yMotion = ConfigurableJointMotion.Locked;
		_trailer.Joint.zMotion = ConfigurableJointMotion.Locked;

		_trailer.Joint.connectedBody = GetComponent<Rigidbody>();

		// The stand is off while the trailer is towed, and DetachCargo turns it back on.
		_trailer.Stand.enabled = false;

		SetBalancedSuspension(_trailer.CalculateTowMass());

		base.AttachCargo(cb);
	}

	/// <summary>
	/// With no trailer only the base runs; otherwise this undoes AttachCargo step by step and
	/// resets the suspension to zero tow mass.
	/// </summary>
	public override CargoBase DetachCargo ()
	{
		if(_trailer == null)
			return base.DetachCargo();

		_trailer.Joint.xMotion = ConfigurableJointMotion.Free;
		_trailer.Joint.yMotion = ConfigurableJointMotion.Free;
		_trailer.Joint.zMotion = ConfigurableJointMotion.Free;
		
		_trailer.Joint.connectedBody = null;
		_trailer.Stand.enabled = true;
		_trailer = null;
		
		SetBalancedSuspension(0f);

		return base.DetachCargo();
	}
	public override Bounds GetBounds ()
	{
		if(_trailer != null)
		{
			Bounds g = base.GetBounds();
			// The trailer's geometry is merged into the truck's bounds, so the result covers the
			// whole rig.
			g.Encapsulate(SSTools.CalculateBounds(_trailer.gameObject));
			return g;
		}
		return base.GetBounds ();
	}

	#endregion
	#region Data Serialized
	public override System.Collections.IDictionary SerializeState()
	{
		System.Collections.IDictionary d = base.SerializeState();
		// Trailer data is written only when a trailer is held and the base produced a non-empty
		// dictionary; pose values are rounded to two decimals.
		if(_trailer && d.Count > 0) {
			Dictionary<string, object> t = new Dictionary<string, object>();
			// only trailer at the moment
			t.Add("pos", new float[] { 
				(float)System.Math.Round(_trailer.Transf.position.x, 2),
				(float)System.Math.Round(_trailer.Transf.position.y, 2),
				(float)System.Math.Round(_trailer.Transf.position.z, 2)
			});			
			t.Add("rot", new float[] { 
				(float)System.Math.Round(_trailer.Transf.eulerAngles.x, 2),
				(float)System.Math.Round(_trailer.Transf.eulerAngles.y, 2),
				(float)System.Math.Round(_trailer.Transf.eulerAngles.z, 2)
			});
			t.Add("job", _trailer.Job.Data);
			t.Add("tidx", _trailer.PrefabIdx);
			t.Add("dest", _trailer.Job.TargetDestination);
			t.Add("progress", _trailer.Job.Progress);
			t.Add("comp", _trailer.Job.DestinationCompany);
			d.Add("trailer", t);
		}
		
		// The axle position is saved only for a chassis with a liftable axle.
		if(_activeChassis != null && _activeChassis.IsLiftableAxle()) {
			d.Add("axpos", _activeChassis.GetAxlePosition());
		}
		
		return d;
	}
	
	public override void DeserializeState(System.Collections.IDictionary d)
	{	
		// A null dictionary returns before the base is called, so nothing is restored.
		if(d == null)
			return;
		
		if(d.Contains("axpos")) {
			_initialAxlePos = SSTools.GetDictInt("axpos",d);
		}
		
		if(d.Contains("trailer"))
		{
			System.Collections.IDictionary td = d["trailer"] as System.Collections.IDictionary;
			
			// Once "trailer" is present, "pos" and "rot" are required as three-element lists.
			System.Collections.IList l = td["pos"] as System.Collections.IList;
			Vector3 pos = new Vector3(
				SSTools.ToFloat(l[0]),
				SSTools.ToFloat(l[1]),
				SSTools.ToFloat(l[2]) );
			
			l = td["rot"] as System.Collections.IList;
			Vector3 rot = new Vector3(
				SSTools.ToFloat(l[0]),
				SSTools.ToFloat(l[1]),
				SSTools.ToFloat(l[2]) );
			
			// The trailer is spawned and attached only when "job" exists; "tidx" picks the prefab,
			// and AttachCargo then moves the truck onto the spawned trailer.
			if(td.Contains("job")) {
				Job j = new Job( td["job"] as System.Collections.IList );
				int tidx = System.Convert.ToInt32(td["tidx"]);

				GameObject tg = _gm.SpawnTrailer(j, pos, rot, tidx);
				if(tg) {
					Trailer trailer = tg.GetComponent<Trailer>();
					AttachCargo(trailer);
				}
				// "dest" may be a list of strings or a single string, which is wrapped into a
				// one-element list.
				if(td.Contains("dest")) {
					l = td["dest"] as System.Collections.IList;
					if(l != null)
					{
						List<string> dsts = new List<string>(4);
						foreach(string s in l)
						{
							dsts.Add(s);
						}
						// Destination, progress and company are set on the job after it is handed
						// to SpawnTrailer, whether or not the spawn succeeded.
						j.TargetDestination = dsts;
					} else
					{
						List<string> dsts = new List<string>(4);
						dsts.Add(td["dest"] as string);
						j.TargetDestination = dsts;
					}
				}
				if(td.Contains("progress")) {
					j.Progress = SSTools.GetDictInt("progress", td);
				}
				if(td.Contains("comp")) {
					j.DestinationCompany = td["comp"] as string;
				}
			}
		}
		
		// The base runs after the trailer is restored.
		base.DeserializeState(d);
	}
	#endregion
	#region MapShift
	public override void OnMapShift(Vector3 shift)
	{
		base.OnMapShift(shift);
		
		Trailer t = this.Trailer;
		if(t) {
			Vector3 p = t.Transf.position;
			// The trailer is a separate transform, so it gets the same offset to stay hitched.
			t.Transf.position = p + shift;
		}
	}
	#endregion
	#region override ResetVehiclePosition
	public override void ResetVehiclePosition (Transform location)
	{
		base.ResetVehiclePosition(location);
		if(this.Trailer != null)
		{
			Trailer t = this.Trailer;
			t.Transf.rotation = location.rotation;
			Vector3 d = t.Anchor.position - GetTowPoint().position;
			// Moving by -(anchor - tow point) puts the anchor on the tow point; e.g. anchor
			// (5,0,0) and tow (3,0,0) give d (2,0,0), so the trailer moves 2 units back along x.
			t.Transf.Translate(-d, Space.World);
		}
	}
	#endregion
	#region Init
	protected Transform GetTowPoint()
	{
		// The active chassis's tow connection wins over the TrailerTowPoint field.
		if(_activeChassis) {
			return _activeChassis.TowConnection;
		}
		return TrailerTowPoint;
	}

	public override void Initialize (VehicleProperties vp, PlayerInput input, int Cam, int gearbox, bool cleanup)
	{
		base.Initialize (vp, input, Cam, gearbox, cleanup);
		// A liftable axle is lowered only when the saved position is negative.
		if(_activeChassis != null && _activeChassis.IsLiftableAxle() && _initialAxlePos < 0)
		{
			_activeChassis.LowerAxle();
		}
		// Send to 0 if no tow available
		SetBalancedSuspension(_trailer != null ? _trailer.CalculateTowMass() : 0f);
	}
	#endregion
}
